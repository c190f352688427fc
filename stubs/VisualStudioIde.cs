// Stand-in for the Visual Studio IDE: the services that the add-on calls (window frames, the
// running document table, code windows and text views, the Output window), a main window with a
// View menu, and documents opened from files. Members that the add-on never calls return E_NOTIMPL.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using static Microsoft.VisualStudio.VSConstants;

namespace VisualStudioStandIn
{
    public class Ide : System.IServiceProvider
    {
        private readonly RunningDocumentTable documentTable = new RunningDocumentTable();
        private readonly OutputWindow outputWindow = new OutputWindow();
        private readonly ToolStripMenuItem viewMenu = new ToolStripMenuItem("View");
        private readonly TabControl documents = new TabControl();

        public Ide()
        {
            MainWindow = new Form();
            MainWindow.Text = "Visual Studio stand-in";
            MainWindow.Size = new System.Drawing.Size(800, 600);
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(viewMenu);
            documents.Dock = DockStyle.Fill;
            // Selecting a document's tab shows that document.
            documents.SelectedIndexChanged += (sender, e) => ((WindowFrame)documents.SelectedTab.Tag).Show();
            MainWindow.Controls.Add(documents);
            MainWindow.Controls.Add(menu);
            MainWindow.MainMenuStrip = menu;
        }

        public Form MainWindow { get; private set; }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(SVsRunningDocumentTable))
                return documentTable;
            if (serviceType == typeof(SVsOutputWindow))
                return outputWindow;
            return null;
        }

        public void AddViewCommand(string text, IMenuCommandService commands, CommandID command)
        {
            viewMenu.DropDownItems.Add(text, null, (sender, e) => commands.GlobalInvoke(command));
        }

        public void OpenDocument(string path)
        {
            TextView view = new TextView(File.ReadAllText(path));
            TabPage page = new TabPage(Path.GetFileName(path));
            page.Controls.Add(view.Editor);
            WindowFrame frame = new WindowFrame(page, view, documentTable, documentTable.Add(path));
            page.Tag = frame;
            documents.TabPages.Add(page);
            frame.Show();
        }
    }

    public class WindowFrame : IVsWindowFrame
    {
        private readonly ToolWindowPane pane;
        private readonly TabPage page;
        private readonly TextView view;
        private readonly RunningDocumentTable documentTable;
        private readonly uint documentCookie;
        private bool shown;
        private Form form;

        public WindowFrame(ToolWindowPane pane)
        {
            this.pane = pane;
        }

        public WindowFrame(TabPage page, TextView view, RunningDocumentTable documentTable, uint documentCookie)
        {
            this.page = page;
            this.view = view;
            this.documentTable = documentTable;
            this.documentCookie = documentCookie;
        }

        public int Show()
        {
            if (pane != null)
            {
                if (form == null)
                {
                    Control control = (Control)pane.Window;
                    form = new Form();
                    form.Text = pane.Caption;
                    form.ClientSize = control.Size;
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    // Closing only hides a tool window, as in Visual Studio.
                    form.FormClosing += (sender, e) => { e.Cancel = e.CloseReason == CloseReason.UserClosing; form.Hide(); };
                }
                form.Show();
                form.BringToFront();
            }
            else if (((TabControl)page.Parent).SelectedTab != page)
            {
                // The tab control's SelectedIndexChanged shows the document.
                ((TabControl)page.Parent).SelectedTab = page;
            }
            else
            {
                documentTable.OnBeforeDocumentWindowShow(documentCookie, shown ? 0 : 1, this);
                shown = true;
            }
            return S_OK;
        }

        public int QueryViewInterface(ref Guid riid, out IntPtr ppv)
        {
            ppv = view != null && riid == typeof(IVsCodeWindow).GUID ? Marshal.GetIUnknownForObject(view) : IntPtr.Zero;
            return ppv == IntPtr.Zero ? E_NOINTERFACE : S_OK;
        }

        public int Hide() { return E_NOTIMPL; }
        public int IsVisible() { return E_NOTIMPL; }
        public int ShowNoActivate() { return E_NOTIMPL; }
        public int CloseFrame(uint grfSaveOptions) { return E_NOTIMPL; }
        public int SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy) { return E_NOTIMPL; }
        public int GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy) { pguidRelativeTo = default; px = default; py = default; pcx = default; pcy = default; return E_NOTIMPL; }
        public int GetProperty(int propid, out object pvar) { pvar = default; return E_NOTIMPL; }
        public int SetProperty(int propid, object var) { return E_NOTIMPL; }
        public int GetGuidProperty(int propid, out Guid pguid) { pguid = default; return E_NOTIMPL; }
        public int SetGuidProperty(int propid, ref Guid rguid) { return E_NOTIMPL; }
        public int IsOnScreen(out int pfOnScreen) { pfOnScreen = default; return E_NOTIMPL; }
    }

    public class RunningDocumentTable : IVsRunningDocumentTable
    {
        private readonly List<string> documents = new List<string>();
        private readonly List<IVsRunningDocTableEvents> sinks = new List<IVsRunningDocTableEvents>();

        public uint Add(string path)
        {
            documents.Add(path);
            return (uint)documents.Count;
        }

        public void OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
        {
            foreach (IVsRunningDocTableEvents sink in sinks.ToArray())
                sink?.OnBeforeDocumentWindowShow(docCookie, fFirstShow, pFrame);
        }

        public int AdviseRunningDocTableEvents(IVsRunningDocTableEvents pSink, out uint pdwCookie)
        {
            sinks.Add(pSink);
            pdwCookie = (uint)sinks.Count;
            return S_OK;
        }

        public int UnadviseRunningDocTableEvents(uint dwCookie)
        {
            sinks[(int)dwCookie - 1] = null;
            return S_OK;
        }

        public int GetDocumentInfo(uint docCookie, out uint pgrfRDTFlags, out uint pdwReadLocks, out uint pdwEditLocks, out string pbstrMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData)
        {
            pgrfRDTFlags = pdwReadLocks = pdwEditLocks = pitemid = 0;
            ppHier = null;
            ppunkDocData = IntPtr.Zero;
            pbstrMkDocument = documents[(int)docCookie - 1];
            return S_OK;
        }

        public int RegisterAndLockDocument(uint grfRDTLockType, string pszMkDocument, IVsHierarchy pHier, uint itemid, IntPtr punkDocData, out uint pdwCookie) { pdwCookie = default; return E_NOTIMPL; }
        public int LockDocument(uint grfRDTLockType, uint dwCookie) { return E_NOTIMPL; }
        public int UnlockDocument(uint grfRDTLockType, uint dwCookie) { return E_NOTIMPL; }
        public int FindAndLockDocument(uint dwRDTLockType, string pszMkDocument, out IVsHierarchy ppHier, out uint pitemid, out IntPtr ppunkDocData, out uint pdwCookie) { ppHier = default; pitemid = default; ppunkDocData = default; pdwCookie = default; return E_NOTIMPL; }
        public int RenameDocument(string pszMkDocumentOld, string pszMkDocumentNew, IntPtr pHier, uint itemidNew) { return E_NOTIMPL; }
        public int NotifyDocumentChanged(uint dwCookie, uint grfDocChanged) { return E_NOTIMPL; }
        public int NotifyOnAfterSave(uint dwCookie) { return E_NOTIMPL; }
        public int GetRunningDocumentsEnum(out IEnumRunningDocuments ppenum) { ppenum = default; return E_NOTIMPL; }
        public int SaveDocuments(uint grfSaveOpts, IVsHierarchy pHier, uint itemid, uint docCookie) { return E_NOTIMPL; }
        public int NotifyOnBeforeSave(uint dwCookie) { return E_NOTIMPL; }
        public int RegisterDocumentLockHolder(uint grfRDLH, uint dwCookie, IVsDocumentLockHolder pLockHolder, out uint pdwLHCookie) { pdwLHCookie = default; return E_NOTIMPL; }
        public int UnregisterDocumentLockHolder(uint dwLHCookie) { return E_NOTIMPL; }
        public int ModifyDocumentFlags(uint docCookie, uint grfFlags, int fSet) { return E_NOTIMPL; }
    }

    // A code window with one text view over a multiline TextBox. Each key press and each mouse
    // selection runs as a command through the top of the view's command chain, ending at the view.
    public class TextView : IVsCodeWindow, IVsTextView, IOleCommandTarget
    {
        private readonly List<IOleCommandTarget> commandChain = new List<IOleCommandTarget>();

        public TextView(string text)
        {
            commandChain.Add(this);
            Editor = new TextBox();
            Editor.Multiline = true;
            Editor.ScrollBars = ScrollBars.Both;
            Editor.HideSelection = false;
            Editor.Dock = DockStyle.Fill;
            Editor.Text = text;
            Editor.KeyUp += (sender, e) => RunCommand(VSStd2KCmdID.TYPECHAR);
            Editor.MouseUp += (sender, e) => RunCommand(VSStd2KCmdID.SELECTCURRENTWORD);
        }

        public TextBox Editor { get; private set; }

        private void RunCommand(VSStd2KCmdID command)
        {
            Guid group = VSStd2K;
            commandChain[0].Exec(ref group, (uint)command, 0, IntPtr.Zero, IntPtr.Zero);
        }

        public int GetPrimaryView(out IVsTextView ppView)
        {
            ppView = this;
            return S_OK;
        }

        public int GetSelectedText(out string pbstrText)
        {
            pbstrText = Editor.SelectedText;
            return S_OK;
        }

        public int AddCommandFilter(IOleCommandTarget pNewCmdTarg, out IOleCommandTarget ppNextCmdTarg)
        {
            ppNextCmdTarg = commandChain[0];
            commandChain.Insert(0, pNewCmdTarg);
            return S_OK;
        }

        public int RemoveCommandFilter(IOleCommandTarget pCmdTarg)
        {
            commandChain.Remove(pCmdTarg);
            return S_OK;
        }

        // The TextBox has done the editing already.
        int IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return S_OK;
        }

        int IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            for (int i = 0; i < cCmds; i++)
                prgCmds[i].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
            return S_OK;
        }

        public IntPtr GetWindowHandle()
        {
            return Editor.Handle;
        }

        public TextSelMode GetSelectionMode()
        {
            return TextSelMode.SM_STREAM;
        }

        public int GetSecondaryView(out IVsTextView ppView) { ppView = default; return E_NOTIMPL; }
        public int SetViewClassID(ref Guid clsidView) { return E_NOTIMPL; }
        public int GetViewClassID(out Guid pclsidView) { pclsidView = default; return E_NOTIMPL; }
        public int SetBaseEditorCaption(string[] pszBaseEditorCaption) { return E_NOTIMPL; }
        public int GetEditorCaption(READONLYSTATUS dwReadOnly, out string pbstrEditorCaption) { pbstrEditorCaption = default; return E_NOTIMPL; }
        public int Close() { return E_NOTIMPL; }
        public int GetLastActiveView(out IVsTextView ppView) { ppView = default; return E_NOTIMPL; }
        public int Initialize(IVsTextLines pBuffer, IntPtr hwndParent, uint InitFlags, INITVIEW[] pInitView) { return E_NOTIMPL; }
        public int CloseView() { return E_NOTIMPL; }
        public int GetCaretPos(out int piLine, out int piColumn) { piLine = default; piColumn = default; return E_NOTIMPL; }
        public int SetCaretPos(int iLine, int iColumn) { return E_NOTIMPL; }
        public int GetSelectionSpan(TextSpan[] pSpan) { return E_NOTIMPL; }
        public int GetSelection(out int piAnchorLine, out int piAnchorCol, out int piEndLine, out int piEndCol) { piAnchorLine = default; piAnchorCol = default; piEndLine = default; piEndCol = default; return E_NOTIMPL; }
        public int SetSelection(int iAnchorLine, int iAnchorCol, int iEndLine, int iEndCol) { return E_NOTIMPL; }
        public int SetSelectionMode(TextSelMode iSelMode) { return E_NOTIMPL; }
        public int ClearSelection(int fMoveToAnchor) { return E_NOTIMPL; }
        public int CenterLines(int iTopLine, int iCount) { return E_NOTIMPL; }
        public int GetSelectionDataObject(out Microsoft.VisualStudio.OLE.Interop.IDataObject ppIDataObject) { ppIDataObject = default; return E_NOTIMPL; }
        public int GetTextStream(int iTopLine, int iTopCol, int iBottomLine, int iBottomCol, out string pbstrText) { pbstrText = default; return E_NOTIMPL; }
        public int GetBuffer(out IVsTextLines ppBuffer) { ppBuffer = default; return E_NOTIMPL; }
        public int SetBuffer(IVsTextLines pBuffer) { return E_NOTIMPL; }
        public int GetScrollInfo(int iBar, out int piMinUnit, out int piMaxUnit, out int piVisibleUnits, out int piFirstVisibleUnit) { piMinUnit = default; piMaxUnit = default; piVisibleUnits = default; piFirstVisibleUnit = default; return E_NOTIMPL; }
        public int SetScrollPosition(int iBar, int iFirstVisibleUnit) { return E_NOTIMPL; }
        public int UpdateCompletionStatus(IVsCompletionSet pCompSet, uint dwFlags) { return E_NOTIMPL; }
        public int UpdateTipWindow(IVsTipWindow pTipWindow, uint dwFlags) { return E_NOTIMPL; }
        public int GetWordExtent(int iLine, int iCol, uint dwFlags, TextSpan[] pSpan) { return E_NOTIMPL; }
        public int RestrictViewRange(int iMinLine, int iMaxLine, IVsViewRangeClient pClient) { return E_NOTIMPL; }
        public int ReplaceTextOnLine(int iLine, int iStartCol, int iCharsToReplace, string pszNewText, int iNewLen) { return E_NOTIMPL; }
        public int GetLineAndColumn(int iPos, out int piLine, out int piIndex) { piLine = default; piIndex = default; return E_NOTIMPL; }
        public int GetNearestPosition(int iLine, int iCol, out int piPos, out int piVirtualSpaces) { piPos = default; piVirtualSpaces = default; return E_NOTIMPL; }
        public int UpdateViewFrameCaption() { return E_NOTIMPL; }
        public int CenterColumns(int iLine, int iLeftCol, int iColCount) { return E_NOTIMPL; }
        public int EnsureSpanVisible(TextSpan span) { return E_NOTIMPL; }
        public int PositionCaretForEditing(int iLine, int cIndentLevels) { return E_NOTIMPL; }
        public int GetPointOfLineColumn(int iLine, int iCol, POINT[] ppt) { return E_NOTIMPL; }
        public int GetLineHeight(out int piLineHeight) { piLineHeight = default; return E_NOTIMPL; }
        public int HighlightMatchingBrace(uint dwFlags, uint cSpans, TextSpan[] rgBaseSpans) { return E_NOTIMPL; }
        public int SendExplicitFocus() { return E_NOTIMPL; }
        public int SetTopLine(int iBaseLine) { return E_NOTIMPL; }
    }

    public class OutputWindow : IVsOutputWindow, IVsOutputWindowPane
    {
        private readonly StringBuilder text = new StringBuilder();

        public string Text
        {
            get { return text.ToString(); }
        }

        public int GetPane(ref Guid rguidPane, out IVsOutputWindowPane ppPane)
        {
            ppPane = rguidPane == GUID_OutWindowGeneralPane ? this : null;
            return ppPane == null ? E_INVALIDARG : S_OK;
        }

        public int OutputString(string pszOutputString)
        {
            Console.Write(pszOutputString);
            text.Append(pszOutputString);
            return S_OK;
        }

        public int CreatePane(ref Guid rguidPane, string pszPaneName, int fInitVisible, int fClearWithSolution) { return E_NOTIMPL; }
        public int DeletePane(ref Guid rguidPane) { return E_NOTIMPL; }
        public int Activate() { return E_NOTIMPL; }
        public int Hide() { return E_NOTIMPL; }
        public int Clear() { return E_NOTIMPL; }
        public int FlushToTaskList() { return E_NOTIMPL; }
        public int OutputTaskItemString(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText) { return E_NOTIMPL; }
        public int OutputTaskItemStringEx(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText, string pszLookupKwd) { return E_NOTIMPL; }
        public int GetName(ref string pbstrPaneName) { return E_NOTIMPL; }
        public int SetName(string pszPaneName) { return E_NOTIMPL; }
        public int OutputStringThreadSafe(string pszOutputString) { return E_NOTIMPL; }
    }
}
