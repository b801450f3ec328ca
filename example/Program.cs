// Example host: does Word's part for the add-in with the stand-ins from stubs/. It loads the add-in
// through the runtime stand-in, runs the Windows Forms message loop, and carries out the commands
// read from standard input on that loop's thread (see README).
using Imaging.Correspondence;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System;
using System.Threading;
using System.Windows.Forms;

static class Program {
    static ApplicationClass word = new ApplicationClass();
    static AddInRuntime runtime = new AddInRuntime(word);
    static Microsoft.Office.Tools.AddIn addIn;

    [STAThread]
    static void Main() {
        addIn = runtime.Load(typeof(DolphinAddIn));
        Control ui = new Control();
        ui.CreateControl();
        Thread reader = new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
                string command = line;
                // Invoke runs the command on the message-loop thread and blocks this reader until
                // it returns, so commands run one at a time in input order.
                ui.Invoke((MethodInvoker)(() => Run(command)));
            }
            // Runs on end of input or on "quit". The menu bar is printed after OnShutdown, so it
            // shows whatever the add-in left behind.
            ui.Invoke((MethodInvoker)(() => {
                runtime.Unload(addIn);
                ShowMenuBar();
                System.Windows.Forms.Application.ExitThread();
            }));
        });
        // A background thread does not keep the process alive once the message loop exits.
        reader.IsBackground = true;
        reader.Start();
        // Runs the message loop on this STA thread until ExitThread is called.
        System.Windows.Forms.Application.Run();
    }

    static void Run(string command) {
        // The rest is kept as typed, so "type" can type spaces too.
        string verb = command.Split(' ')[0];
        // "type Hello world" gives verb "type" and rest "Hello world". A bare "save" is no longer
        // than its verb, so rest is "".
        string rest = command.Length > verb.Length ? command.Substring(verb.Length + 1) : "";
        try {
            if (verb == "click") {
                // Every top-level control is cast to a popup. Each button whose caption equals
                // rest is executed, so two matching buttons both run.
                foreach (CommandBarControl popup in word.CommandBars.ActiveMenuBar.Controls)
                    foreach (CommandBarControl button in ((CommandBarPopup)popup).Controls)
                        if (button.Caption == rest) ((CommandBarButton)button).Execute();
            } else if (verb == "type") {
                word.ActiveWindow.Selection.TypeText(rest);
            } else if (verb == "save") {
                word.UserSave(word.ActiveWindow.Document);
            } else if (verb == "close") {
                word.UserClose(word.ActiveWindow.Document);
            } else if (verb == "show") {
                foreach (Document doc in word.Documents) {
                    Console.WriteLine("{0} ({1})", doc.Name, doc.Saved ? "saved" : "unsaved");
                    foreach (Variable variable in doc.Variables) Console.WriteLine("  variable " + variable.Name);
                    foreach (Shape shape in doc.Shapes) Console.WriteLine("  shape {0} at {1}", shape.ClassType, shape.Anchor.Start);
                    // Continuation lines are indented so they line up under the text after "text:
                    // ".
                    Console.WriteLine("  text: " + doc.Text.Replace("\n", "\n        "));
                }
                ShowMenuBar();
            } else if (verb == "newletter") {
                // "newletter abc 2" gives args ["abc", "2"]. A missing timepoint or a non-number
                // throws, and the catch below reports it.
                string[] args = rest.Split(' ');
                ((AddinUtilities)runtime.GetAutomationObject(addIn)).NewLetter(args[0], int.Parse(args[1]));
            } else {
                Console.WriteLine("commands: click <caption>, type <text>, save, close, show, newletter <patientGUID> <timepoint>, quit");
            }
        } catch (Exception ex) {
            // Any failure is printed, and the reader then goes on to the next line.
            Console.WriteLine("error: " + ex.Message);
        }
    }

    static void ShowMenuBar() {
        Console.WriteLine("menu bar:");
        foreach (CommandBarControl popup in word.CommandBars.ActiveMenuBar.Controls) {
            Console.WriteLine("  " + popup.Caption);
            foreach (CommandBarControl button in ((CommandBarPopup)popup).Controls)
                Console.WriteLine("    {0} ({1})", button.Caption, button.Enabled ? "enabled" : "disabled");
        }
    }
}
