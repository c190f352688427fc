using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;

namespace Valdezo.SkypeVs
{
    /// <summary>
    /// The Guid here must match GuidList.guidSample1PkgString, and ProvideToolWindow must name the
    /// same pane type that ShowToolWindow passes to FindToolWindow, or the registered window cannot
    /// be created.
    /// </summary>
    [
	DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\8.0"),
    PackageRegistration(UseManagedResourcesOnly = true), 
    InstalledProductRegistration(false, "#110", "#112", "1.0", IconResourceID = 400),
    ProvideLoadKey("Standard", "1.0", "SkypeVs", "Valdezo", 104),
    ProvideMenuResource(1000, 1),
    Guid(GuidList.guidSample1PkgString),
    ProvideToolWindow(typeof(Valdezo.SkypeVs.SkypeStudioToolWindow))
    ]
    public sealed class SkypeVisualStudio : Package
	{
        const Int32 bitmapResourceID = 300;
        /// <summary>
		/// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public SkypeVisualStudio()
		{
			Trace.WriteLine (string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
		}

        #region Overriden Package Members

        /// <summary>
        /// With create set to true, FindToolWindow makes instance 0 on first use and returns that
        /// same instance afterwards, so repeated commands reuse one panel.
        /// </summary>
        void ShowToolWindow(object sender, EventArgs e)
        {
            ToolWindowPane window = FindToolWindow(typeof(SkypeStudioToolWindow), 0, true);
            // A missing pane or frame surfaces as a COMException carrying the localized
            // CanNotCreateWindow text.
            if ((null != window) && (null != window.Frame))
            {
                IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
                Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(windowFrame.Show());
            }
            else
            {
                throw new System.Runtime.InteropServices.COMException(Resources.CanNotCreateWindow);
            }
        }

        /// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
		{
			Trace.WriteLine (string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
			// Base initialization runs first; the menu command service is looked up only after it.
			base.Initialize();

            // Get the menu command service
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

			// Without the command service no menu item is added and no error is raised, so the
			// panel has no menu entry.
			if (null != mcs)
            {
                // Create the command for the menu item.
                CommandID menuCommandID = new CommandID(GuidList.guidSample1CmdSet, (int)PkgCmdIDList.cmdidValdezoSample1);
                // The command set GUID and cmdidValdezoSample1 must match the ids declared in the
                // menu resource registered by ProvideMenuResource.
                MenuCommand menuItem = new MenuCommand(ShowToolWindow, menuCommandID);
                mcs.AddCommand(menuItem);
            }
		}
	    #endregion
	}
}
