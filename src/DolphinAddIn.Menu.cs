/*
 * Builds the add-in's menu on Word's active menu bar, attaches its Word save and close handlers,
 * and offers helpers for document variables. AddMenu creates one popup with seven buttons, each
 * bound to its click handler through AddButton and kept in a field. AddEvents and RemoveEvents
 * attach and detach the same two handlers, so calls should come in pairs. The variable helpers
 * store a variable's own name as its value and test for one by scanning, because the Variables
 * indexer throws on an unknown name.
 */
using Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;

namespace Imaging.Correspondence {
    public sealed partial class DolphinAddIn {
        /// <summary>
        /// Puts the Letters popup on the active menu bar. The token button starts disabled, since
        /// no template is open yet.
        /// </summary>
        private void AddMenu() {
            // The last argument is Temporary, passed as true. Caption and Tag both take menuTag.
            CommandBarPopup menu = (CommandBarPopup)this.Application.CommandBars.ActiveMenuBar.Controls.Add(
                MsoControlType.msoControlPopup, missing, missing, missing, true);
            menu.Caption = menuTag;
            menu.Tag = menuTag;

            btnNewTemplate = AddButton(menu, "New Template", newTemplateClick);
            btnEditTemplate = AddButton(menu, "Modify Template", editTemplateClick);
            btnNewLetter = AddButton(menu, "New Letter", newLetterClick);
            btnEditQuestionnaires = AddButton(menu, "Edit Questionnaires", editQuestionnairesClick);
            btnInsImage = AddButton(menu, "Insert Image", insImageClick);
            btnInsLayout = AddButton(menu, "Insert Layout", insLayoutClick);
            btnShowTokenDialog = AddButton(menu, "Show Tokens", btnShowTokenDialog_Click);
            // Set after the button is created, because AddButton leaves every control at its
            // default.
            btnShowTokenDialog.Enabled = false;
        }

        /// <summary>
        /// Adds a button at the end of the popup, sets its caption and subscribes the handler. The
        /// caller keeps the returned button so it can later enable or disable it.
        /// </summary>
        private CommandBarButton AddButton(CommandBarPopup menu, string caption, _CommandBarButtonEvents_ClickEventHandler click) {
            CommandBarButton button = (CommandBarButton)menu.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);
            button.Caption = caption;
            button.Click += click;
            return button;
        }

        private void AddEvents() {
            this.Application.DocumentBeforeSave += new Word.ApplicationEvents4_DocumentBeforeSaveEventHandler(Application_DocumentBeforeSave);
            this.Application.DocumentBeforeClose += new Word.ApplicationEvents4_DocumentBeforeCloseEventHandler(Application_DocumentBeforeClose);
        }

        private void RemoveEvents() {
            // A new delegate built from the same method on the same instance compares equal to the
            // attached one, so -= removes it. Calling this without a prior AddEvents does nothing.
            this.Application.DocumentBeforeSave -= new Word.ApplicationEvents4_DocumentBeforeSaveEventHandler(Application_DocumentBeforeSave);
            this.Application.DocumentBeforeClose -= new Word.ApplicationEvents4_DocumentBeforeCloseEventHandler(Application_DocumentBeforeClose);
        }

        /// <summary>
        /// name is an object so it can be passed on to the Variables indexer in RemDocVar. It is
        /// compared with ordinal equality, so case matters.
        /// </summary>
        private bool DocVarExists(Word.Document doc, object name) {
            foreach (Word.Variable variable in doc.Variables) {
                if (variable.Name == (string)name) return true;
            }
            return false;
        }

        private void AddDocVar(Word.Document doc, object name) {
            object value = name;
            doc.Variables.Add((string)name, ref value);
        }

        private void RemDocVar(Word.Document doc, object name) {
            // The check comes first because indexing a missing name throws. Deleting a variable
            // marks the document unsaved.
            if (DocVarExists(doc, name)) doc.Variables[name].Delete();
        }
    }
}
