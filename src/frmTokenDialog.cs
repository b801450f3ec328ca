/*
 * A tool-window list of merge token names taken from MergeTokens.Names. Double-clicking a name
 * types it into the active Word window's selection, through the application given to the
 * constructor. A user's close becomes a hide, so the same instance keeps its list and Display can
 * show it again.
 */
using DMS.Core.Replace;
using Microsoft.Office.Interop.Word;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imaging.Correspondence {
    /// <summary>
    /// Modeless list of the merge tokens. Double-clicking one types it at the selection of the
    /// active Word window. Closing the panel only hides it, so the add-in can show it again.
    /// </summary>
    public class frmTokenDialog : Form {
        private ListBox listBoxTokens;
        private ApplicationClass _app;

        public frmTokenDialog(ApplicationClass app) {
            _app = app;
            InitializeComponent();
            listBoxTokens.Items.AddRange(MergeTokens.Names);
        }

        private void InitializeComponent() {
            this.listBoxTokens = new ListBox();
            this.SuspendLayout();
            // 
            // listBoxTokens
            // 
            this.listBoxTokens.Dock = DockStyle.Fill;
            this.listBoxTokens.Name = "listBoxTokens";
            this.listBoxTokens.TabIndex = 0;
            this.listBoxTokens.DoubleClick += new EventHandler(this.listBoxTokens_DoubleClick);
            // 
            // frmTokenDialog
            // 
            this.ClientSize = new Size(200, 300);
            this.Controls.Add(this.listBoxTokens);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "frmTokenDialog";
            this.ShowInTaskbar = false;
            this.Text = "Tokens";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.frmTokenDialog_FormClosing);
            this.ResumeLayout(false);
        }

        public void Display() {
            Show();
        }

        private void listBoxTokens_DoubleClick(object sender, EventArgs e) {
            // A double-click with nothing selected types nothing.
            if (listBoxTokens.SelectedIndex >= 0) {
                _app.ActiveWindow.Selection.TypeText(listBoxTokens.Text);
            }
        }

        private void frmTokenDialog_FormClosing(object sender, FormClosingEventArgs e) {
            // Only a user's close is turned into a hide. A close for any other reason, such as the
            // application exiting, goes ahead.
            if (e.CloseReason == CloseReason.UserClosing) {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
