using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Imaging.Correspondence {
    /// <summary>
    /// frmFileDialog with a box for the template's name: picking a listed template puts its name
    /// in the box, and OK is enabled only while the box holds a name. After OK, Selected holds
    /// that name without extension.
    /// </summary>
    public class frmSaveDialog : frmFileDialog {
        private TextBox textBoxName;
        private ListBox listBoxFiles;
        private Button buttonOK;

        public frmSaveDialog() {
            listBoxFiles = (ListBox)Controls["listBoxFiles"];
            buttonOK = (Button)Controls["buttonOK"];
            textBoxName = new TextBox();
            textBoxName.Location = new Point(13, 277);
            textBoxName.Name = "textBoxName";
            textBoxName.Size = new Size(260, 20);
            textBoxName.TabIndex = 0;
            textBoxName.TextChanged += new EventHandler(this.textBoxName_TextChanged);
            Controls.Add(textBoxName);
            // These run after frmFileDialog's own handlers, so the box has the last word on
            // Selected and on OK.
            listBoxFiles.SelectedValueChanged += new EventHandler(this.listBoxFiles_SelectedValueChanged);
            buttonOK.Click += new EventHandler(this.buttonOK_Click);
            Text = "Save Template";
            Prompt = "Please enter a name for the template, or select one to replace:";
            UpdateEnable();
        }

        private void listBoxFiles_SelectedValueChanged(object sender, EventArgs e) {
            if (listBoxFiles.SelectedIndex >= 0) {
                textBoxName.Text = listBoxFiles.Text;
            }
            UpdateEnable();
        }

        private void textBoxName_TextChanged(object sender, EventArgs e) {
            UpdateEnable();
        }

        private void buttonOK_Click(object sender, EventArgs e) {
            // "Referral.doc" typed with the filter *.doc is saved as Referral, since callers add
            // the extension themselves.
            string name = textBoxName.Text.Trim();
            string ext = Path.GetExtension(Filter);
            if (ext.Length > 0 && name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) {
                name = name.Substring(0, name.Length - ext.Length);
            }
            Selected = name;
        }

        private void UpdateEnable() {
            buttonOK.Enabled = textBoxName.Text.Trim().Length > 0;
        }
    }
}
