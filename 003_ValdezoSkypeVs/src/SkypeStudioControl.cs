/*
 * Hosts a Skype chat panel in a tool window: contacts picked in an ActiveX contact list get either
 * typed text or the text selected in the editor, and received chat messages are appended as HTML.
 * The constructor builds the layout, creates a Skype object, hooks its events and registers for
 * running document table events. When a document window holding a code window is about to show,
 * the control inserts itself as a command filter on its primary text view, and each command
 * passing through refreshes the stored selection. Dispose detaches the filter and ends the table
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using SKYPE4COMLib;
using AxSKYPECONTACTSLib;

namespace Valdezo.SkypeVs
{
    public class SkypeStudioControl : UserControl, IVsRunningDocTableEvents, IOleCommandTarget
    {
        #region IVsRunningDocTableEvents
        /// <summary>
        /// Cookie from AdviseRunningDocTableEvents; Dispose needs it to unsubscribe.
        /// </summary>
        protected uint _rdtEventCookie;
        protected EventHandler _textEventHandler;
        /// <summary>
        /// Owning tool window; GetService asks it first for Visual Studio services.
        /// </summary>
        protected SkypeStudioToolWindow m_Parent;
        private Skype skype;
        private string m_CurrentUserId;
        private string m_FileName;
        /// <summary>
        /// Editor selection read on the latest command routed through Exec; this is the text the
        /// send-selection button sends.
        /// </summary>
        private string m_SelectText;
        protected IVsTextView _textView;
        /// <summary>
        /// Next filter returned by AddCommandFilter; Exec and QueryStatus forward every command to
        /// it.
        /// </summary>
        protected IOleCommandTarget _nextCommandTarget;

        public string CurrentUserId
        {
            get { return m_CurrentUserId; }
            set { m_CurrentUserId = value; }
        }

        private IVsRunningDocumentTable RDT
        {
            // Looked up through GetService on every access rather than cached; throws when the
            // service is missing, which makes the constructor and Dispose throw too.
            get
            {
                IVsRunningDocumentTable rdt = (IVsRunningDocumentTable)GetService(typeof(SVsRunningDocumentTable));
                if (rdt == null)
                    throw new Exception("Couldn't obtain RDT");
                return rdt;
            }
        }
        #endregion

        public SkypeStudioControl(SkypeStudioToolWindow parent)
            : base()
        {
            this.m_Parent = parent;

            InitializeComponent();

            this.skype = new Skype();
            this.skype.MessageStatus += new _ISkypeEvents_MessageStatusEventHandler(this.SkypeMessageStatusChanged);
            this.skype.UserStatus += new _ISkypeEvents_UserStatusEventHandler(this.skype_UserStatus);
            this.skype.ContactsFocused += new _ISkypeEvents_ContactsFocusedEventHandler(this.skype_ContactsFocused);
            this.skype.ApplicationReceiving += new _ISkypeEvents_ApplicationReceivingEventHandler(this.skype_ApplicationReceiving);
            // Passes this control as the event sink; the cookie is kept for the matching unadvise
            // in Dispose.
            RDT.AdviseRunningDocTableEvents(this, out _rdtEventCookie);
        }

        protected override bool ProcessDialogChar(char charCode)
        {
            // A space is never tried as a mnemonic, so it falls through to the base
            // dialog-character handling; other characters matching a child's mnemonic are consumed
            // here.
            if ((charCode != (' ')) && ProcessMnemonic(charCode))
            {
                return true;
            }

            return base.ProcessDialogChar(charCode);
        }

        /// <summary>
        /// Keeps the control in at most one view's command chain: the filter is removed from the
        /// previous view before the new one is stored and advised; passing null only detaches.
        /// </summary>
        private void HandleTextViewChange(IVsTextView textView)
        {
            if (_textView != null)
            {
                // unadvise from current view
                _textView.RemoveCommandFilter(this);
            }

            _textView = textView;

            if (_textView != null)
            {
                // advise view for events
                _textView.AddCommandFilter(this, out _nextCommandTarget);
            }
        }

        /// <summary>
        /// Writes to the General output pane, creating it visible and not cleared with the solution
        /// when GetPane fails, then fetching it again. Text goes out as given, with no newline
        /// added.
        /// </summary>
        private void WriteToOutput(string str)
        {
            IVsOutputWindow outWindow = this.GetService(typeof(SVsOutputWindow)) as IVsOutputWindow;

            Guid generalPaneGuid = VSConstants.GUID_OutWindowGeneralPane; // P.S. There's also the GUID_OutWindowDebugPane available.
            IVsOutputWindowPane generalPane;
            if (ErrorHandler.Failed(outWindow.GetPane(ref generalPaneGuid, out generalPane)))
            {
                outWindow.CreatePane(ref generalPaneGuid, "General", 1, 0);
                outWindow.GetPane(ref generalPaneGuid, out generalPane);
            }

            generalPane.OutputString(str);
        }

        public void SendMessage()
        {
            // With no contact selected nothing is sent; otherwise the stored editor selection goes
            // to each selected user by handle, one message per user.
            if ((axSkypeContactList1.Selection != null) && (axSkypeContactList1.Selection.Count > 0))
            {
                foreach (User user in axSkypeContactList1.Selection)
                {
                    this.skype.SendMessage(user.Handle, m_SelectText);
                }
            }
        }

        /// <summary>
        /// Resolution order: the parent tool window's GetVsService (its own provider, then the
        /// global one), then the base Control lookup.
        /// </summary>
        protected override object GetService(Type service)
        {
            object rc = null;

            if (m_Parent != null)
            {
                rc = m_Parent.GetVsService(service);
            }

            if (rc == null)
            {
                rc = base.GetService(service);
            }

            return rc;
        }

        private void skype_UserStatus(TUserStatus Status)
        {
            WriteToOutput("skype_UserStatus");
        }

        private void skype_ContactsFocused(string Username)
        {
            WriteToOutput("skype_ContactsFocused");
        }

        private void skype_ApplicationReceiving(SKYPE4COMLib.Application pApp, ApplicationStreamCollection pStreams)
        {
            WriteToOutput("skype_ApplicationReceiving");
        }

        private void axSkypeContactList1_OnlineStatusChange(object sender, _DSkypeContactListEvents_OnlineStatusChangeEvent e)
        {
            MessageBox.Show(e.user.Aliases + " " + e.status.ToString());
        }

        private void SkypeMessageStatusChanged(ChatMessage message, TChatMessageStatus status)
        {
            // Only messages with the received status are shown; every other status is ignored.
            if (status == TChatMessageStatus.cmsReceived)
            {
                string senderName = string.IsNullOrEmpty(message.Sender.FullName) ? message.Sender.Handle : message.Sender.FullName;
                // Name and body are HTML-encoded before insertion so chat text shows literally: a
                // body "a<b>" is added as "a&lt;b&gt;" rather than starting bold text.
                htmlRichTextBox1.AddHTML(string.Format("<b>{0} : </b>\n{1}\n\n", System.Net.WebUtility.HtmlEncode(senderName), System.Net.WebUtility.HtmlEncode(message.Body)));

                System.Diagnostics.Debug.WriteLine(string.Format("Add ChatMessage {0}, TChatMessageStatus {1}", message.Body, status.ToString()));
            }
        }

        #region IVsRunningDocTableEvents Members

        int IVsRunningDocTableEvents.OnAfterAttributeChange(uint docCookie, uint grfAttribs)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        int IVsRunningDocTableEvents.OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        int IVsRunningDocTableEvents.OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        int IVsRunningDocTableEvents.OnAfterSave(uint docCookie)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        int IVsRunningDocTableEvents.OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
        {
           
            int nRes;
            // Asks the frame for its code window; frames without one give a zero pointer, and the
            // control then detaches from any previous view.
            Guid riid = typeof(IVsCodeWindow).GUID;
            IntPtr pUnknown;
            pFrame.QueryViewInterface(ref riid, out pUnknown);
            if (pUnknown.ToInt32() == 0)
            {
                HandleTextViewChange(null);
                return VSConstants.S_OK;
            }

            IVsCodeWindow codeWindow = (IVsCodeWindow)Marshal.GetObjectForIUnknown(pUnknown);
            // The runtime callable wrapper keeps its own reference, so the one handed out by
            // QueryViewInterface is released here.
            Marshal.Release(pUnknown);
            
            IVsTextView textView = null;
            nRes = codeWindow.GetPrimaryView(out textView);

            HandleTextViewChange(textView);
            
            uint flags;
            uint readLocks;
            uint editLocks;
            string fileName;
            IVsHierarchy hierarchy;
            uint itemId;
            IntPtr docData;
            // Only the file name is kept from the document info; the document data is released.
            nRes = RDT.GetDocumentInfo(docCookie, out flags, out readLocks, out editLocks, out fileName, out hierarchy, out itemId, out docData);
            if (docData != IntPtr.Zero)
                Marshal.Release(docData);
            m_FileName = fileName;

            return VSConstants.S_OK;
        }

        int IVsRunningDocTableEvents.OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IOleCommandTarget Members

        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            var cmdId = (VSConstants.VSStd2KCmdID)nCmdID;
            string pszText = "";
            
            // Each command, whatever its ID, re-reads the selection, so the stored text follows
            // the editor as the user selects and types.
            _textView.GetSelectedText(out pszText);
            m_SelectText = pszText;

            // Same rule as in the contact list's SelectionChange: enabled only when text is
            // selected and at least one contact is chosen.
            btnSendSelectTest.Enabled = !string.IsNullOrEmpty(m_SelectText) && (axSkypeContactList1.Selection.Count > 0);

            System.Diagnostics.Debug.WriteLine(string.Format("Exec: CommandGroup: {0}, CommandId: {1}", pguidCmdGroup, cmdId));
                        
            // The next target's result is returned as is, so this filter never handles or blocks a
            // command.
            return _nextCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }

        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // Status queries pass straight through; this filter adds no commands of its own.
            return  _nextCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }
        #endregion

        private void btnSendSelectTest_Click(object sender, EventArgs e)
        {
            SendMessage();
        }

        private void axSkypeContactList1_SelectionChange(object sender, _DSkypeContactListEvents_SelectionChangeEvent e)
        {
            btnSendSelectTest.Enabled = !string.IsNullOrEmpty(m_SelectText) && (axSkypeContactList1.Selection.Count > 0);
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if ((axSkypeContactList1.Selection != null) && (axSkypeContactList1.Selection.Count > 0))
            {
                foreach (User user in axSkypeContactList1.Selection)
                {
                    this.skype.SendMessage(user.Handle, txtSendText.Text);
                }
            }

            // Cleared even when no contact was selected; the resulting TextChanged disables the
            // Send button.
            txtSendText.Text = string.Empty;
        }

        private void txtSendText_TextChanged(object sender, EventArgs e)
        {
            btnSend.Enabled = !string.IsNullOrEmpty(txtSendText.Text);
        }

        private void txtSendText_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyData must equal Enter exactly, so Shift+Enter or Ctrl+Enter does not send.
            if (e.KeyData == Keys.Enter)
                btnSend_Click(null, EventArgs.Empty);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private AxSkypeContactList axSkypeContactList1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnSendSelectTest;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.TextBox txtSendText;
        private System.Windows.Forms.Panel panel1;
        private HtmlRichText.HtmlRichTextBox htmlRichTextBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Detaches from the current text view before ending the table subscription; both
                // steps run only on explicit disposal.
                HandleTextViewChange(null);
                RDT.UnadviseRunningDocTableEvents(_rdtEventCookie);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are added fill-first: WinForms docks from the last-added control back, so the
        /// tool strip, top panel and HTML box take their edges before the contact list fills what
        /// is left.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SkypeStudioControl));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnSendSelectTest = new System.Windows.Forms.ToolStripButton();
            this.btnSend = new System.Windows.Forms.Button();
            this.txtSendText = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.axSkypeContactList1 = new AxSKYPECONTACTSLib.AxSkypeContactList();
            this.htmlRichTextBox1 = new HtmlRichText.HtmlRichTextBox();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axSkypeContactList1)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSendSelectTest});
            this.toolStrip1.Location = new System.Drawing.Point(0, 544);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(585, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnSendSelectTest
            // 
            this.btnSendSelectTest.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSendSelectTest.Image = ((System.Drawing.Image)(resources.GetObject("btnSendSelectTest.Image")));
            this.btnSendSelectTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSendSelectTest.Name = "btnSendSelectTest";
            this.btnSendSelectTest.Size = new System.Drawing.Size(92, 22);
            this.btnSendSelectTest.Text = "Send select text";
            this.btnSendSelectTest.Click += new System.EventHandler(this.btnSendSelectTest_Click);
            // 
            // btnSend
            // 
            this.btnSend.Enabled = false;
            this.btnSend.Location = new System.Drawing.Point(3, 9);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(91, 55);
            this.btnSend.TabIndex = 3;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // txtSendText
            // 
            this.txtSendText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSendText.Location = new System.Drawing.Point(100, 9);
            this.txtSendText.Multiline = true;
            this.txtSendText.Name = "txtSendText";
            this.txtSendText.Size = new System.Drawing.Size(472, 55);
            this.txtSendText.TabIndex = 4;
            this.txtSendText.TextChanged += new System.EventHandler(this.txtSendText_TextChanged);
            this.txtSendText.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtSendText_KeyUp);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSend);
            this.panel1.Controls.Add(this.txtSendText);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(585, 73);
            this.panel1.TabIndex = 5;
            // 
            // axSkypeContactList1
            // 
            this.axSkypeContactList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axSkypeContactList1.Enabled = true;
            this.axSkypeContactList1.Location = new System.Drawing.Point(0, 73);
            this.axSkypeContactList1.Margin = new System.Windows.Forms.Padding(4);
            this.axSkypeContactList1.Name = "axSkypeContactList1";
            this.axSkypeContactList1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSkypeContactList1.OcxState")));
            this.axSkypeContactList1.Size = new System.Drawing.Size(585, 372);
            this.axSkypeContactList1.TabIndex = 1;
            this.axSkypeContactList1.SelectionChange += new AxSKYPECONTACTSLib._DSkypeContactListEvents_SelectionChangeEventHandler(this.axSkypeContactList1_SelectionChange);
            this.axSkypeContactList1.OnlineStatusChange += new AxSKYPECONTACTSLib._DSkypeContactListEvents_OnlineStatusChangeEventHandler(this.axSkypeContactList1_OnlineStatusChange);
            // 
            // htmlRichTextBox1
            // 
            this.htmlRichTextBox1.BackColor = System.Drawing.Color.White;
            this.htmlRichTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.htmlRichTextBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.htmlRichTextBox1.Location = new System.Drawing.Point(0, 445);
            this.htmlRichTextBox1.Name = "htmlRichTextBox1";
            this.htmlRichTextBox1.ReadOnly = true;
            this.htmlRichTextBox1.Size = new System.Drawing.Size(585, 99);
            this.htmlRichTextBox1.TabIndex = 6;
            this.htmlRichTextBox1.Text = "";
            // 
            // SkypeStudioControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.axSkypeContactList1);
            this.Controls.Add(this.htmlRichTextBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SkypeStudioControl";
            this.Size = new System.Drawing.Size(585, 569);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axSkypeContactList1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
