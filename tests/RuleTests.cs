/*
 * Checks the edge cases under the menu jobs against the same shared host and its temporary
 * folders. The tests cover dialogs left without OK, the other close answers, New Letter without a
 * patient or template, the file list and the settings file. A test that changes a shared file puts
 * it back, so later tests still find it.
 */
using Imaging.Correspondence;
using Imaging.Utility;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The branches that the jobs rest on: dialogs left without OK, the close prompt's other answers,
/// New Letter without a patient or a template, the file list and the settings' defaults.
/// </summary>
public class RuleTests : AddInTest {
    [Fact]
    public void SaveDialogLeftWithoutOkWritesNothingButStillCancelsTheSave() {
        Document doc = OpenTemplate("New Template", "Referral");
        string[] letters = Directory.GetFiles(Host.LetterDir);
        // Cancel writes nothing, yet Word's own save is still cancelled.
        Assert.True(SaveIsCancelled(doc, AddInHost.Press("Cancel")));
        // The marker stays, so the document is still an unsaved new template.
        Assert.True(HasVar(doc, "Imaging.Correspondence.NewTemplate"));
        Assert.False(File.Exists(doc.FullName));
        // Comparing the listings shows that no file under any other name appeared either.
        Assert.Equal(letters, Directory.GetFiles(Host.LetterDir));
    }

    [Theory]
    [InlineData("No", false)]
    [InlineData("Cancel", true)]
    public void ClosePromptNoDiscardsAndCancelKeepsTheTemplateOpen(string answer, bool keptOpen) {
        Document doc = OpenTemplate("Modify Template", "Thanks");
        // The edit makes the close prompt appear.
        Host.Run(() => Host.Word.ActiveWindow.Selection.TypeText("Changed "));
        Host.Do(() => Host.Word.UserClose(doc), AddInHost.Press(answer));
        Assert.Equal(keptOpen, Docs.Contains(doc));
        Assert.Equal(keptOpen, Host.Button("Show Tokens").Enabled);
        // Neither answer writes the change back to the file on disk.
        Assert.Equal("Thank you, [FirstName]", File.ReadAllText(Path.Combine(Host.LetterDir, "Thanks.doc")));
    }

    [Fact]
    public void NewLetterWithNoPatientFoundOpensNothing() {
        // With the patient file gone, no patient is found. If a dialog stayed open anyway, Do has
        // no answers for it and fails after its wait.
        File.Move("patients.csv", "patients.bak");
        try {
            Host.Do(() => Host.Click("New Letter"));
        } finally {
            // Restores the file even when Do fails, because other tests rely on it.
            File.Move("patients.bak", "patients.csv");
        }
        Assert.Empty(Docs);
    }

    [Fact]
    public void NewLetterWithTheTemplateChoiceCancelledOpensNoLetter() {
        // Nothing is selected before Cancel is pressed.
        Host.Do(() => Host.Click("New Letter"), AddInHost.Pick(null, "Cancel"));
        Assert.Empty(Docs);
    }

    [Fact]
    public void FileDialogSkipsHiddenFilesAndNeedsASelectionForOk() {
        // Uses a folder of its own so the host's letters don't mix into the list.
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        File.WriteAllText(Path.Combine(dir, "Shown.doc"), "");
        File.WriteAllText(Path.Combine(dir, ".Hidden.doc"), "");
        File.SetAttributes(Path.Combine(dir, ".Hidden.doc"), FileAttributes.Hidden);
        object[] items = null;
        // The start values are the opposite of the expected ones, so the asserts fail if the
        // answer never ran.
        bool okEnabled = true;
        DialogResult afterDoubleClick = DialogResult.OK;
        Host.Do(() => {
            frmFileDialog dialog = new frmFileDialog();
            dialog.Directory = dir;
            dialog.Display();
        }, dialog => {
            ListBox list = (ListBox)dialog.Controls["listBoxFiles"];
            items = list.Items.Cast<object>().ToArray();
            okEnabled = dialog.Controls["buttonOK"].Enabled;
            // A double-click on the list's blank space, with nothing selected.
            AddInHost.DoubleClick(list);
            afterDoubleClick = dialog.DialogResult;
            AddInHost.Press("Cancel")(dialog);
        });
        Assert.Equal(new object[] { "Shown" }, items);
        Assert.False(okEnabled);
        // None means a double-click with nothing selected did not close the dialog.
        Assert.Equal(DialogResult.None, afterDoubleClick);
    }

    [Theory]
    [InlineData("missing.ini", "Directories", "LetterDir")]
    [InlineData("dls.ini", "Missing", "LetterDir")]
    [InlineData("dls.ini", "Directories", "Missing")]
    public void IniClassGivesTheDefaultForAMissingFileSectionOrKey(string file, string section, string key) {
        // Each case breaks exactly one of the three lookups against this file: the file, the
        // section or the key.
        File.WriteAllText("dls.ini", "[Directories]\nLetterDir=letters\n");
        Assert.Equal("default", new IniClass(file).IniReadValue(section, key, "default"));
    }
}
