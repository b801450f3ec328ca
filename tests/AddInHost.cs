using Imaging.Correspondence;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The add-in, loaded once for the whole run into a Word stand-in as Word loads it, on a UI
/// thread of its own that runs the message loop. Its settings and templates are written to a
/// temporary folder, which is also the current folder.
/// </summary>
public sealed class AddInHost {
    public static readonly AddInHost Instance = new AddInHost();

    public readonly string LetterDir, MergeDir;
    public ApplicationClass Word;
    public AddInRuntime Runtime;
    public Microsoft.Office.Tools.AddIn AddIn;
    Control ui;

    AddInHost() {
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        LetterDir = Directory.CreateDirectory("letters").FullName;
        MergeDir = Directory.CreateDirectory("merge").FullName;
        File.WriteAllText(@"c:\windows\dls.ini", "[Directories]\nLetterDir=" + LetterDir + "\nMergeDir=" + MergeDir + "\n[Files]\nTemplates=*.doc\n");
        File.WriteAllText(Path.Combine(MergeDir, "Referral.doc"), "Referral for [LastName]");
        File.WriteAllText(Path.Combine(LetterDir, "Thanks.doc"), "Thank you, [FirstName]");
        File.WriteAllText("patients.csv", "G1,Ann,Marie,Smith\nG2,John,,Brown\n");
        ManualResetEvent ready = new ManualResetEvent(false);
        Thread thread = new Thread(() => {
            ui = new Control();
            ui.CreateControl();
            Word = new ApplicationClass();
            // A Letters popup left by an earlier load, which Startup must replace.
            Word.CommandBars.ActiveMenuBar.Controls.Add(MsoControlType.msoControlPopup, null, null, null, true).Tag = "&Letters";
            Runtime = new AddInRuntime(Word);
            AddIn = Runtime.Load(typeof(DolphinAddIn));
            ready.Set();
            System.Windows.Forms.Application.Run();
        });
        thread.IsBackground = true;
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.WaitOne();
    }

    public T Run<T>(Func<T> step) {
        return (T)ui.Invoke(step);
    }

    public void Run(Action step) {
        ui.Invoke(step);
    }

    /// <summary>
    /// Runs what a user does on the UI thread, answering with answer each dialog it opens, one
    /// at a time, and waits until it is done.
    /// </summary>
    public void Do(Action step, params Action<Form>[] answers) {
        IAsyncResult done = ui.BeginInvoke(step);
        Form dialog = null;
        foreach (Action<Form> answer in answers) {
            Form answered = dialog;
            dialog = null;
            for (int i = 0; i < 200 && dialog == null; i++) {
                dialog = Run(() => System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f != answered));
                if (dialog == null) Thread.Sleep(50);
            }
            Assert.True(dialog != null, "no dialog was opened");
            Run(() => answer(dialog));
        }
        Assert.True(done.AsyncWaitHandle.WaitOne(10000), "a dialog is still open");
        ui.EndInvoke(done);
    }

    public void Click(string caption) {
        Button(caption).Execute();
    }

    public CommandBarButton Button(string caption) {
        return Word.CommandBars.ActiveMenuBar.Controls.Cast<CommandBarPopup>()
            .SelectMany(p => p.Controls.Cast<CommandBarButton>()).First(b => b.Caption == caption);
    }

    public Form Tokens {
        get { return Run(() => System.Windows.Forms.Application.OpenForms.OfType<frmTokenDialog>().FirstOrDefault()); }
    }

    /// <summary>
    /// A dialog answer: picks name in a file dialog's list (when not null), then presses button.
    /// </summary>
    public static Action<Form> Pick(string name, string button = "OK") {
        return dialog => {
            if (name != null) ((ListBox)dialog.Controls["listBoxFiles"]).SelectedItem = name;
            Press(button)(dialog);
        };
    }

    /// <summary>
    /// What a double-click on control raises, wherever the pointer is.
    /// </summary>
    public static void DoubleClick(Control control) {
        typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }

    public static Action<Form> Press(string button) {
        return dialog => dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
    }

    /// <summary>
    /// A save dialog answer: types name in its box and presses OK.
    /// </summary>
    public static Action<Form> Type(string name) {
        return dialog => {
            dialog.Controls["textBoxName"].Text = name;
            Press("OK")(dialog);
        };
    }
}

/// <summary>
/// Each test starts and ends with no document open, so the add-in's open count is zero.
/// </summary>
public abstract class AddInTest : IDisposable {
    protected readonly AddInHost Host = AddInHost.Instance;

    protected Document[] Docs {
        get { return Host.Word.Documents.Cast<Document>().ToArray(); }
    }

    /// <summary>
    /// Opens a template through the menu: New Template picks from MergeDir, Modify Template from
    /// LetterDir.
    /// </summary>
    protected Document OpenTemplate(string caption, string name) {
        Host.Do(() => Host.Click(caption), AddInHost.Pick(name));
        return Docs.Last();
    }

    /// <summary>
    /// The user saves doc, answering the save dialog; true when Word's own save was cancelled.
    /// </summary>
    protected bool SaveIsCancelled(Document doc, Action<Form> answer) {
        bool cancelled = false;
        ApplicationEvents4_DocumentBeforeSaveEventHandler seen = (Document d, ref bool ui, ref bool cancel) => cancelled = cancel;
        Host.Word.DocumentBeforeSave += seen;
        Host.Do(() => Host.Word.UserSave(doc), answer);
        Host.Word.DocumentBeforeSave -= seen;
        return cancelled;
    }

    protected static bool HasVar(Document doc, string name) {
        return doc.Variables.Cast<Variable>().Any(v => v.Name == name);
    }

    public void Dispose() {
        Host.Run(() => {
            foreach (Form dialog in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                dialog.DialogResult = DialogResult.Cancel;
            foreach (Document doc in Docs) {
                doc.Saved = true;
                Host.Word.UserClose(doc);
            }
        });
    }
}
