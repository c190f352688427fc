/*
 * Tool window pane whose Window is a SkypeStudioControl built in the constructor; its Guid
 * attribute carries the same value as guidToolWindowPersistanceString. The pane passes itself to
 * the control so the control's GetService can reach Visual Studio services through GetVsService,
 * which asks the pane's own service provider first and falls back to the package's global service
 * provider when that gives null.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Valdezo.SkypeVs
{
    [Guid("f52cf3ff-7f80-4f24-be0f-78fc166156e4")]
    public class SkypeStudioToolWindow : ToolWindowPane
    {
        private SkypeStudioControl control;

        public SkypeStudioToolWindow()
            : base(null)
        {
            this.Caption = Resources.ToolWindowTitle;
            this.BitmapResourceID = 301;
            this.BitmapIndex = 1;
            this.control = new SkypeStudioControl(this);
        }

        public override IWin32Window Window
        {
            get
            {
                return control;
            }
        }

        void menuCommand_Active(object sender, EventArgs e)
        {
            if (null != control)
            {
                control.SendMessage();
            }
        }

        internal object GetVsService(Type service)
        {
            object rc = null;
            rc = base.GetService(service);
            if (null == rc)
            {
                rc = Package.GetGlobalService(service);
            }

            return rc;
        }

    }
}
