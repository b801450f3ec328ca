/*
 * Adds a Word letters menu whose commands open new, untitled documents built from template files
 * chosen in a file picker. Each such document gets a document variable marking it as a new
 * template, an edited template or a merged letter. The Word save and close handlers read that
 * marker, so unsaved templates are saved under a name chosen in the add-in's own dialog. Start-up
 * runs in stages: Initialize attaches the Word Application, FinishInitialization hooks Startup and
 * Shutdown, and ThisAddIn_Startup then reads the INI file, rebuilds the menu and creates the token
 * dialog. The handlers share _openDocCount, _tokens, btnShowTokenDialog and _savingTemplate.
 */
using DMS.Core;
using DMS.Core.DolFind;
using DMS.Core.Replace;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using Imaging.Utility;
using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;

namespace Imaging.Correspondence {
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [System.Runtime.InteropServices.ComVisible(false)]
    [StartupObject(0)]
    public sealed partial class DolphinAddIn : Microsoft.Office.Tools.AddIn, IStartup {
        /// <summary>
        /// Word application attached in Initialize; ThisAddIn_Startup casts the same object into
        /// _app, and the handlers below use one or the other.
        /// </summary>
        internal Word.Application Application;
        /// <summary>
        /// Stands for any optional COM argument left at Word's default, as in the AddOLEObject and
        /// Documents.Add calls below.
        /// </summary>
        object missing = Type.Missing;
        /// <summary>
        /// Created on the first request in RequestComAddInAutomationService and handed back on
        /// every later one.
        /// </summary>
        AddinUtilities addinUtilities;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private IRuntimeServiceProvider RuntimeCallback;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private IHostItemProvider HostItemHost;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private ICachedDataProvider DataHost;
        /// <summary>
        /// Passes the host item provider from RuntimeCallback to the base constructor and keeps
        /// RuntimeCallback so Initialize can ask it for the other services.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public DolphinAddIn(IRuntimeServiceProvider RuntimeCallback) : 
                base(((IHostItemProvider)(RuntimeCallback.GetService(typeof(IHostItemProvider)))), RuntimeCallback, "AddIn", null, "DolphinAddIn") {
            this.RuntimeCallback = RuntimeCallback;
        }
        /// <summary>
        /// First start-up stage: fetches the host services, attaches the Word Application object
        /// and stores this instance in Globals, whose setter throws NotSupportedException if an
        /// instance is already there. It ends with BeginInit, which InitializeDataBindings later
        /// closes with EndInit.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void Initialize() {
            this.HostItemHost = ((IHostItemProvider)(this.RuntimeCallback.GetService(typeof(IHostItemProvider))));
            this.DataHost = ((ICachedDataProvider)(this.RuntimeCallback.GetService(typeof(ICachedDataProvider))));
            object tempAttachedObject = null;
            this.HostItemHost.GetHostObject("Microsoft.Office.Interop.Word.Application", "Application", out tempAttachedObject);
            this.Application = ((Microsoft.Office.Interop.Word.Application)(tempAttachedObject));
            Globals.DolphinAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
            this.BeginInitialization();
        }
        /// <summary>
        /// InternalStartup must hook Startup and Shutdown before OnStartup raises Startup; in the
        /// other order ThisAddIn_Startup would never run.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        public void FinishInitialization() {
            this.InternalStartup();
            this.OnStartup();
        }
        /// <summary>
        /// Ends the initialization that BeginInitialization opened, after BindToData, which is
        /// empty here.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeDataBindings() {
            this.BindToData();
            this.EndInitialization();
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        public override void OnShutdown() {
            base.OnShutdown();
        }
        /// <summary>
        /// With no data host it returns at once; cached members are filled only when the host
        /// reports its cache as initialized.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void InitializeCachedData() {
            if ((this.DataHost == null)) {
                return;
            }
            if (this.DataHost.IsCacheInitialized) {
                this.DataHost.FillCachedData(this);
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void InitializeData() {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void BindToData() {
        }
        /// <summary>
        /// StartCaching, StopCaching, IsCached and NeedsFill forward to DataHost without the null
        /// check InitializeCachedData makes, so they require that the runtime supplied an
        /// ICachedDataProvider.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void StartCaching(string MemberName) {
            this.DataHost.StartCaching(this, MemberName);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void StopCaching(string MemberName) {
            this.DataHost.StopCaching(this, MemberName);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private bool IsCached(string MemberName) {
            return this.DataHost.IsCached(this, MemberName);
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization() {
            this.BeginInit();
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization() {
            this.EndInit();
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void InitializeControls() {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private void InitializeComponents() {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode()]
        private bool NeedsFill(string MemberName) {
            return this.DataHost.NeedsFill(this, MemberName);
        }
        /// <summary>
        /// Keeps one AddinUtilities for the life of the add-in. This is the object that other COM
        /// clients get through the add-in's automation object.
        /// </summary>
        protected override object RequestComAddInAutomationService() {
            if ((this.addinUtilities == null)) {
                this.addinUtilities = new AddinUtilities();
            }

            return this.addinUtilities;
        }


        /// <summary>
        /// Caption used for this add-in's message boxes.
        /// </summary>
        public string _MsgBoxHeader = "Dolphin Correspondence";
        public object _AddInName = "Imaging.Correspondence";
        /// <summary>
        /// Tag that RemoveMenu searches for to find the add-in's popup in Word's menu bar.
        /// </summary>
        string menuTag = "&Letters";

        /// <summary>
        /// Document variables marking how a document was opened. DocVarExists checks them in the
        /// save and close handlers, and RemDocVars clears all three before the close handler writes
        /// a template.
        /// </summary>
        object _newTemplateDocVar = "Imaging.Correspondence.NewTemplate";
        object _editTemplateDocVar = "Imaging.Correspondence.EditTemplate";
        object _mergedLetterDocVar = "Imaging.Correspondence.MergedLetter";

        /// <summary>
        /// Letters menu buttons. btnShowTokenDialog is enabled when a template is opened and
        /// disabled once the open count reaches zero.
        /// </summary>
        private CommandBarButton btnNewTemplate;
        private CommandBarButton btnNewLetter;
        private CommandBarButton btnEditQuestionnaires;
        private CommandBarButton btnEditTemplate;
        private CommandBarButton btnInsImage;
        private CommandBarButton btnInsLayout;
        private CommandBarButton btnShowTokenDialog;

        /// <summary>
        /// Source of the template and merge directories and the file filter that the dialogs in
        /// this class are given.
        /// </summary>
        IniClass dolINI;

        /// <summary>
        /// A single token dialog, created at start-up and reused. It is shown with Display when a
        /// template opens or its button is clicked, and hidden when the last counted document
        /// closes.
        /// </summary>
        frmTokenDialog _tokens = null;

        Microsoft.Office.Interop.Word.ApplicationClass _app;
        /// <summary>
        /// Counts documents opened by newTemplateClick, editTemplateClick and NewLetter. The close
        /// handler lowers it and resets it to zero if it would fall below.
        /// </summary>
        int _openDocCount;
        /// <summary>
        /// Set while the save handler's own SaveAs runs, so the save event that SaveAs raises is
        /// left to Word instead of asking for a name again.
        /// </summary>
        bool _savingTemplate;

        /// <summary>
        /// RemoveMenu runs before AddMenu so that any popup already tagged with menuTag is deleted
        /// before the menu is built. The open count starts at zero.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e) {
            _app = (ApplicationClass)this.Application;
            dolINI = new IniClass(@"c:\windows\dls.ini");
            _tokens = new frmTokenDialog(_app);

            RemoveMenu();
            AddMenu();
            AddEvents();

            this._openDocCount = 0;
        }

        /// <summary>
        /// Deletes the menu popup and calls RemoveEvents.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e) {
            RemoveMenu();
            RemoveEvents();
        }

        /// <summary>
        /// Searches the active menu bar for a popup tagged menuTag, recursively and among visible
        /// controls only, and deletes it if found. A failure is shown in a message box and not
        /// rethrown, so start-up and shutdown carry on.
        /// </summary>
        private void RemoveMenu() {
            try {
                Microsoft.Office.Core.CommandBarPopup menu = (Microsoft.Office.Core.CommandBarPopup)
                    this.Application.CommandBars.ActiveMenuBar.FindControl(Microsoft.Office.Core.MsoControlType.msoControlPopup,
                    System.Type.Missing, menuTag, true, true);
                if (menu != null)
                    menu.Delete(true);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Acts only on unsaved documents carrying a new- or edit-template marker. Saved documents,
        /// merged letters and unmarked documents fall through to Word's normal save.
        /// </summary>
        private void Application_DocumentBeforeSave(Microsoft.Office.Interop.Word.Document Doc, ref bool SaveAsUI, ref bool Cancel) {
            if (_savingTemplate) return;
            if (!Doc.Saved) {
                if (DocVarExists(Doc, _newTemplateDocVar)) {
                    frmSaveDialog saveDlg = new frmSaveDialog();
                    saveDlg.Directory = dolINI.IniReadValue("Directories", "LetterDir", @"C:\dolphin\working\letters\template");
                    saveDlg.Filter = dolINI.IniReadValue("Files", "Templates", "*.doc");
                    if (saveDlg.Display() == DialogResult.OK) {
                        Cursor.Current = Cursors.WaitCursor;
                        // The dialog lists names without extensions, so ".doc" is added back:
                        // directory D with selection Referral gives D\Referral.doc.
                        object filename = System.IO.Path.Combine(saveDlg.Directory, saveDlg.Selected + ".doc");
                        object undefined = System.Reflection.Missing.Value;
                        // In SaveAs the fifth argument is AddToRecentFiles, so this false keeps
                        // the file off Word's recent list; in Close the same value is SaveChanges.
                        object doNotSaveChanges = false;
                        object format = Word.WdSaveFormat.wdFormatDocument97;
                        // The flag is cleared in finally, so a failed SaveAs cannot leave it set
                        // and make every later save skip this handler.
                        _savingTemplate = true;
                        try {
                            Doc.SaveAs(ref filename, ref format, ref undefined, ref undefined, ref doNotSaveChanges,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined, ref undefined,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined);
                        } finally {
                            _savingTemplate = false;
                        }
                    }
                    // Cancel is set whether or not a name was chosen, so Word's own save never
                    // runs for a marked template; the only write is the SaveAs above.
                    Cancel = true;
                } else if (DocVarExists(Doc, _editTemplateDocVar)) {
                    frmSaveDialog saveDlg = new frmSaveDialog();
                    saveDlg.Directory = dolINI.IniReadValue("Directories", "LetterDir", @"C:\dolphin\working\letters\template");
                    saveDlg.Filter = dolINI.IniReadValue("Files", "Templates", "*.doc");
                    if (saveDlg.Display() == DialogResult.OK) {
                        Cursor.Current = Cursors.WaitCursor;
                        object filename = System.IO.Path.Combine(saveDlg.Directory, saveDlg.Selected + ".doc");
                        object undefined = System.Reflection.Missing.Value;
                        object doNotSaveChanges = false;
                        object format = Word.WdSaveFormat.wdFormatDocument97;
                        _savingTemplate = true;
                        try {
                            Doc.SaveAs(ref filename, ref format, ref undefined, ref undefined, ref doNotSaveChanges,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined, ref undefined,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined);
                        } finally {
                            _savingTemplate = false;
                        }
                    }
                    Cancel = true;
                } else if (DocVarExists(Doc, _mergedLetterDocVar)) {
                }
            }
        }

        /// <summary>
        /// For an unsaved, marked template, asks Yes/No/Cancel. Cancel keeps the document open. No
        /// discards changes. Yes asks for a name, saves, and closes the document itself. Every
        /// other document that closes goes on to lower the open count.
        /// </summary>
        private void Application_DocumentBeforeClose(Microsoft.Office.Interop.Word.Document Doc, ref bool Cancel) {
            if (!Doc.Saved) {
                if (DocVarExists(Doc, _newTemplateDocVar)) {
                    DialogResult result = MessageBox.Show("Would you like to save your newly created template?", _MsgBoxHeader, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                    if (result == DialogResult.Cancel) {
                        Cancel = true;
                        return;
                    } else if (result == DialogResult.No) {
                        // Marking the document saved lets Word close it without its own prompt,
                        // and the handler continues to the count decrement below.
                        Doc.Saved = true;
                        // don't save it, just throw it out...
                    } else if (result == DialogResult.Yes) {
                        frmSaveDialog saveDlg = new frmSaveDialog();
                        saveDlg.Directory = dolINI.IniReadValue("Directories", "LetterDir", @"C:\dolphin\working\letters\template");
                        saveDlg.Filter = dolINI.IniReadValue("Files", "Templates", "*.doc");
                        if (saveDlg.Display() == DialogResult.OK) {
                            Cursor.Current = Cursors.WaitCursor;
                            object filename = System.IO.Path.Combine(saveDlg.Directory, saveDlg.Selected + ".doc");
                            object doNotSaveChanges = false;
                            object undefined = System.Reflection.Missing.Value;
                            object format = Word.WdSaveFormat.wdFormatDocument97;
                            // The markers are removed before SaveAs so the written file carries
                            // none. When Doc.Close raises this event again, the document is saved
                            // and unmarked, so that nested call goes straight to the count
                            // decrement.
                            RemDocVars(Doc);
                            Doc.SaveAs(ref filename, ref format, ref undefined, ref undefined, ref doNotSaveChanges,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined, ref undefined,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined);
                            // The add-in closes the document itself, so the close Word was about
                            // to do is cancelled. The close event that Doc.Close raises has already
                            // lowered the open count, so it is not lowered again here.
                            Doc.Close(ref doNotSaveChanges, ref undefined, ref undefined);
                            Cancel = true;
                            return;
                        } else {
                            // Dismissing the name dialog keeps the document open, just as
                            // answering Cancel does.
                            Cancel = true;
                            return;
                        }
                    }
                } else if (DocVarExists(Doc, _editTemplateDocVar)) {
                    // Same three outcomes as for a new template; the only difference is the
                    // question asked.
                    DialogResult result = MessageBox.Show("Would you like to save this template?", _MsgBoxHeader, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                    if (result == DialogResult.Cancel) {
                        Cancel = true;
                        return;
                    } else if (result == DialogResult.No) {
                        Doc.Saved = true;
                        // don't save it, just throw it out...
                    } else if (result == DialogResult.Yes) {
                        // save the file...
                        frmSaveDialog saveDlg = new frmSaveDialog();
                        saveDlg.Directory = dolINI.IniReadValue("Directories", "LetterDir", @"C:\dolphin\working\letters\template");
                        saveDlg.Filter = dolINI.IniReadValue("Files", "Templates", "*.doc");
                        if (saveDlg.Display() == DialogResult.OK) {
                            Cursor.Current = Cursors.WaitCursor;
                            object filename = System.IO.Path.Combine(saveDlg.Directory, saveDlg.Selected + ".doc");
                            object doNotSaveChanges = false;
                            object undefined = System.Reflection.Missing.Value;
                            object format = Word.WdSaveFormat.wdFormatDocument97;
                            RemDocVars(Doc);
                            Doc.SaveAs(ref filename, ref format, ref undefined, ref undefined, ref doNotSaveChanges,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined, ref undefined,
                                       ref undefined, ref undefined, ref undefined, ref undefined, ref undefined);
                            // As in the new-template branch, this Close raises the close event
                            // again, and that nested call lowers the open count.
                            Doc.Close(ref doNotSaveChanges, ref undefined, ref undefined);
                            Cancel = true;
                            return;
                        } else {
                            Cancel = true;
                            return;
                        }
                    }
                } else if (DocVarExists(Doc, _mergedLetterDocVar)) {

                }
            }

            // Example: with two templates open the count is 2; closing one leaves 1 and the token
            // dialog stays; closing the other reaches 0, which hides the dialog and disables its
            // button. The reset keeps the count at zero when a document closes that was never
            // counted.
            this._openDocCount -= 1;
            if (this._openDocCount <= 0) {
                _openDocCount = 0;
                if (_tokens.Visible)
                    _tokens.Hide();
                btnShowTokenDialog.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the token dialog only when it is not already on screen.
        /// </summary>
        private void btnShowTokenDialog_Click(CommandBarButton Ctrl, ref bool CancelDefault) {
            Cursor.Current = Cursors.WaitCursor;
            if (!_tokens.Visible) _tokens.Display();
        }

        /// <summary>
        /// Hands the questionnaire editing to an IDolDlgs2 instance; nothing here uses a result
        /// from it.
        /// </summary>
        private void editQuestionnairesClick(Office.CommandBarButton Ctrl, ref bool CancelDefault) {
            Cursor.Current = Cursors.WaitCursor;
            IDolDlgs2 dolDlgs = new DolDlgs2();
            dolDlgs.EditDiagnostics();
        }

        /// <summary>
        /// Lists files from MergeDir, while the save dialogs list LetterDir. The chosen file
        /// becomes the basis of an untitled document, which is marked as a new template, counted,
        /// and given the token dialog. Because the document is untitled, saving it always goes
        /// through the save handler's name dialog.
        /// </summary>
        private void newTemplateClick(Office.CommandBarButton Ctrl, ref bool CancelDefault) {
            Cursor.Current = Cursors.WaitCursor;
            frmFileDialog frmFile = new frmFileDialog();
            frmFile.Text = "New Template";
            frmFile.Prompt = "Please select the type of template you would like to create:";
            frmFile.Directory = dolINI.IniReadValue("Directories", "MergeDir", @"C:\dolphin\working\letters\merge");
            frmFile.Filter = dolINI.IniReadValue("Files", "Templates", "*.doc");
            if (frmFile.Display() == DialogResult.OK) {
                Cursor.Current = Cursors.WaitCursor;
                object filename = System.IO.Path.Combine(frmFile.Directory, frmFile.Selected + ".doc");
                object openVisible = true;
                object undefined = System.Reflection.Missing.Value;
                // Documents.Add builds a new document from the file rather than opening it, so
                // edits never touch the chosen file itself.
                Word.Document Doc = _app.Documents.Add(ref filename, ref openVisible, ref undefined, ref undefined);
                AddDocVar(Doc, _newTemplateDocVar);
                _openDocCount++;
                btnShowTokenDialog.Enabled = true;
                if (!_tokens.Visible) _tokens.Display();
            }
        }

        /// <summary>
        /// Runs a patient lookup, then asks for a template only if at least one patient was found.
        /// Only the first match (index 0) is used, and a nonzero return from GetFoundPatient counts
        /// as success before MergeLetter gets the patient id, timepoint -1 and the template path.
        /// </summary>
        private void newLetterClick(Office.CommandBarButton Ctrl, ref bool CancelDefault) {
            Cursor.Current = Cursors.WaitCursor;
            IDolFindDialog dataLookup = (IDolFindDialog)COMWrapper.CreateInstance(typeof(IDolFindDialog));
            int patcount = dataLookup.DoPatientLookup("");
            if (patcount > 0) {
                // An empty string comes back if the user cancels, and then no letter is opened.
                string letterTemplate = SelectTemplate();
                if (letterTemplate == "") return;
                string patguid = null, patfirst = null, patmiddle = null, patlast = null;
                if (dataLookup.GetFoundPatient(0, ref patguid, ref patfirst, ref patmiddle, ref patlast) != 0) {
                    MergeLetter(patguid, -1, letterTemplate, true);
                }
            }
        }

        /// <summary>
        /// Works like newTemplateClick, but lists LetterDir and sets the edit-template marker. The
        /// edited document is untitled too, so saving asks for a name in LetterDir again.
        /// </summary>
        private void editTemplateClick(Office.CommandBarButton Ctrl, ref bool CancelDefault) {
            Cursor.Current = Cursors.WaitCursor;
            frmFileDialog frmFile = new frmFileDialog();
            frmFile.Text = "Modify Template";
            frmFile.Prompt = "Please select the template you would like to modify:";
            frmFile.Directory = dolINI.IniReadValue("Directories", "LetterDir", @"C:\dolphin\working\letters\template");
            frmFile.Filter = dolINI.IniReadValue("Files", "Templates", "*.doc");
            if (frmFile.Display() == DialogResult.OK) {
                Cursor.Current = Cursors.WaitCursor;
                object filename = System.IO.Path.Combine(frmFile.Directory, frmFile.Selected + ".doc");
                object openVisible = true;
                Word.Document Doc = _app.Documents.Add(ref filename, ref openVisible, ref missing, ref missing);
                AddDocVar(Doc, _editTemplateDocVar);
                _openDocCount++;
                btnShowTokenDialog.Enabled = true;
                if (!_tokens.Visible) _tokens.Display();
            }
        }

        /// <summary>
        /// Collapsing the selection to its start turns the anchor range into an insertion point.
        /// AddOLEObject then gets that range as its twelfth (Anchor) argument together with the
        /// control's ProgID. insLayoutClick does the same with a different ProgID.
        /// </summary>
        private void insImageClick(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault) {
            Cursor.Current = Cursors.WaitCursor;
            object direction = Word.WdCollapseDirection.wdCollapseStart;
            this.Application.ActiveWindow.Selection.Collapse(ref direction);
            object classType = "Dolphin.ImageCtrl.1";
            object range = this.Application.ActiveWindow.Selection.Range;
            this.Application.ActiveWindow.Document.Shapes.AddOLEObject(ref classType, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref range);
        }

        private void insLayoutClick(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault) {
            Cursor.Current = Cursors.WaitCursor;
            object direction = Word.WdCollapseDirection.wdCollapseStart;
            this.Application.ActiveWindow.Selection.Collapse(ref direction);
            object classType = "DOLLAYOUT.DolLayoutCtrl.1";
            object range = this.Application.ActiveWindow.Selection.Range;
            this.Application.ActiveWindow.Document.Shapes.AddOLEObject(ref classType, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref range);
        }

        /// <summary>
        /// Clears all three markers whichever one is set.
        /// </summary>
        private void RemDocVars(Word.Document doc) {
            RemDocVar(doc, _newTemplateDocVar);
            RemDocVar(doc, _editTemplateDocVar);
            RemDocVar(doc, _mergedLetterDocVar);
        }

        /// <summary>
        /// Returns the full path of the chosen template, for example D\Referral.doc for directory D
        /// and selection Referral, or "" when cancelled. Callers test for "" and stop.
        /// </summary>
        public string SelectTemplate() {
            Cursor.Current = Cursors.WaitCursor;
            frmFileDialog frmFile = new frmFileDialog();
            frmFile.Text = "Select Template";
            frmFile.Prompt = "Please select a template:";
            frmFile.Directory = dolINI.IniReadValue("Directories", "LetterDir", @"C:\dolphin\working\letters\template");
            frmFile.Filter = dolINI.IniReadValue("Files", "Templates", "*.doc");
            if (frmFile.Display() == DialogResult.OK) {
                return System.IO.Path.Combine(frmFile.Directory, frmFile.Selected + ".doc");
            }
            return "";
        }

        /// <summary>
        /// Creates a visible new document from the template path and returns it to the caller.
        /// </summary>
        public Word.Document MergeLetter(string patGUID, int timepoint, string template, bool showWizard) {
            object filename = template;
            object openVisible = true;
            object undefined = System.Reflection.Missing.Value;
            Word.Document Doc = _app.Documents.Add(ref filename, ref openVisible, ref undefined, ref undefined);
            return Doc;
        }

        /// <summary>
        /// Like newLetterClick without the patient lookup: asks for a template, marks the new
        /// document as a merged letter, counts it, and makes Word visible and active so the letter
        /// comes forward.
        /// </summary>
        public void NewLetter(string patGUID, int timepoint) {
            object filename = SelectTemplate();
            if ((string)filename == "") return;
            object openVisible = true;
            object undefined = System.Reflection.Missing.Value;
            Word.Document Doc = _app.Documents.Add(ref filename, ref openVisible, ref undefined, ref undefined);
            AddDocVar(Doc, _mergedLetterDocVar);
            this._openDocCount++;

            _app.Visible = true;
            _app.Activate();
        }

        /// <summary>
        /// Connects the Startup and Shutdown events to the two handlers above.
        /// </summary>
        private void InternalStartup() {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
    }
}
