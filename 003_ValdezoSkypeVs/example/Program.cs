using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using VisualStudioStandIn;

namespace Valdezo.SkypeVs.Example
{
    /// <summary>
    /// The add-on's start: does Visual Studio's part, on the IDE stand-in of stubs/, and no more.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(Start(args).MainWindow);
        }

        /// <summary>
        /// Sites the package, adds its command to the View menu as its menu resource would, and
        /// opens the files as documents.
        /// </summary>
        public static Ide Start(string[] files)
        {
            Ide ide = new Ide();
            SkypeVisualStudio package = new SkypeVisualStudio();
            package.SetSite(ide);
            IMenuCommandService commands = (IMenuCommandService)((IServiceProvider)package).GetService(typeof(IMenuCommandService));
            ide.AddViewCommand("Skype Application", commands, new CommandID(GuidList.guidSample1CmdSet, (int)PkgCmdIDList.cmdidValdezoSample1));
            foreach (string file in files)
                ide.OpenDocument(file);
            return ide;
        }
    }
}
