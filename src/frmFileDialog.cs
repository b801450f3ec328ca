/*
 * Modal picker that lists file names, without extensions, from Directory matching Filter, leaving
 * out hidden files. Callers set Directory, Filter, Prompt and Text, call Display, and on OK read
 * Selected, a bare name to which they add ".doc". Display reloads the list each time, so one
 * instance can be shown again. OK stays disabled until an item is selected; Enter and Escape map
 * to OK and Cancel.
 */
using Imaging.Utility;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Imaging.Correspondence {
    public class frmFileDialog : Form {
        private System.ComponentModel.IContainer components = null;
        private Button buttonCancel;
        private Button buttonOK;
        private ListBox listBoxFiles;
        private Label labelPrompt;

        private string _directory = @"C:\Dolphin\Working\Letters\Template";
        private string _filter = "*.doc";
        private string _selected;


        public frmFileDialog() {
            InitializeComponent();
            UpdateEnable();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.listBoxFiles = new ListBox();
            this.labelPrompt = new Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(365, 275);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(284, 275);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // listBoxFiles
            // 
            this.listBoxFiles.FormattingEnabled = true;
            this.listBoxFiles.Location = new Point(13, 39);
            this.listBoxFiles.Name = "listBoxFiles";
            this.listBoxFiles.Size = new Size(427, 225);
            this.listBoxFiles.Sorted = true;
            this.listBoxFiles.TabIndex = 1;
            this.listBoxFiles.DoubleClick += new EventHandler(this.listBoxFiles_DoubleClick);
            this.listBoxFiles.SelectedValueChanged += new EventHandler(this.listBoxFiles_SelectedValueChanged);
            // 
            // labelPrompt
            // 
            this.labelPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelPrompt.Location = new Point(10, 9);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new Size(430, 27);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "Please select the template from which you would like to create a new letter and press OK.  Make this string long to test two lines.";
            // 
            // frmFileDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(452, 310);
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.listBoxFiles);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFileDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "File Dialog";
            this.ResumeLayout(false);
        }

        public string Directory {
            get { return _directory; }
            set { _directory = value; }
        }

        public string Filter {
            get { return _filter; }
            set { _filter = value; }
        }

        /// <summary>
        /// Stays null until OK or a double-click stores the selected list text.
        /// </summary>
        public string Selected {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// Write-only; replaces the label text above the list.
        /// </summary>
        public string Prompt {
            set {
                labelPrompt.Text = value;
            }
        }


        public DialogResult Display() {
            LoadFiles();
            return ShowDialog();
        }

        /// <summary>
        /// A missing directory leaves the list empty rather than throwing.
        /// </summary>
        private void LoadFiles() {
            listBoxFiles.Items.Clear();
            if (System.IO.Directory.Exists(_directory)) {
                string[] files = System.IO.Directory.GetFiles(_directory, _filter, SearchOption.TopDirectoryOnly);
                // On Windows a three-letter extension in the filter also matches longer ones, so
                // "*.doc" finds "Referral.docx" too. Only extensions as long as the filter's are kept.
                string filterExt = Path.GetExtension(_filter);
                for (int i = 0; i < files.Length; i++) {
                    if ((File.GetAttributes(files[i]) & FileAttributes.Hidden) != FileAttributes.Hidden
                        && (filterExt.Length != 4 || Path.GetExtension(files[i]).Length == 4)) {
                        listBoxFiles.Items.Add(Path.GetFileNameWithoutExtension(files[i]));
                    }
                }
            }
        }

        /// <summary>
        /// Stores the selection before the dialog closes, since callers read Selected after Display
        /// returns.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e) {
            Selected = listBoxFiles.Text;
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
        }

        private void listBoxFiles_DoubleClick(object sender, EventArgs e) {
            // Like OK, a double-click needs a selected item.
            if (listBoxFiles.SelectedIndex < 0) return;
            Selected = listBoxFiles.Text;
            DialogResult = DialogResult.OK;
        }

        private void listBoxFiles_SelectedValueChanged(object sender, EventArgs e) {
            UpdateEnable();
        }

        /// <summary>
        /// Runs from the constructor and on every selection change, so OK is disabled while nothing
        /// is selected.
        /// </summary>
        private void UpdateEnable() {
            buttonOK.Enabled = listBoxFiles.SelectedIndex >= 0;
        }

    }
}
