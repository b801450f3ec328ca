/*
 * Drives every menu job of the loaded add-in through the shared AddInHost and Word's events and
 * automation object. Do starts a click or user action on the UI thread and answers its modal
 * dialogs in order, using Pick, Press or Type. Each test inherits AddInTest, so it starts with no
 * document open and closes whatever it opened. The expected texts are the Referral.doc and
 * Thanks.doc contents that the host wrote into MergeDir and LetterDir.
 */
using Imaging.Correspondence;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// One test for each job of the add-in, through the menu, Word's events and the automation object.
/// </summary>
public class JobTests : AddInTest {
    const string NewTemplateVar = "Imaging.Correspondence.NewTemplate";

    [Fact]
    public void StartupPutsOneLettersMenuWithTheTokenButtonDisabled() {
        // The host added a popup tagged "&Letters" before loading, so finding exactly one shows
        // that Startup replaced it instead of adding a second.
        CommandBarControl[] menus = Host.Word.CommandBars.ActiveMenuBar.Controls.Cast<CommandBarControl>().Where(c => c.Tag == "&Letters").ToArray();
        Assert.Single(menus);
        // The cast to CommandBarButton makes the test fail if any control in the popup is not a
        // button.
        CommandBarButton[] buttons = ((CommandBarPopup)menus[0]).Controls.Cast<CommandBarButton>().ToArray();
        Assert.Equal(new[] { "New Template", "Modify Template", "New Letter", "Edit Questionnaires", "Insert Image", "Insert Layout", "Show Tokens" },
                     buttons.Select(b => b.Caption));
        // No template is open at startup, so the token button starts disabled.
        Assert.False(Host.Button("Show Tokens").Enabled);
    }

    [Theory]
    [InlineData("New Template", "Referral", "Referral for [LastName]", NewTemplateVar)]
    [InlineData("Modify Template", "Thanks", "Thank you, [FirstName]", "Imaging.Correspondence.EditTemplate")]
    public void OpeningATemplateMarksItAndShowsTheTokenPanel(string caption, string name, string text, string marker) {
        // Pick selects "Referral" although the file is Referral.doc, so the file list shows names
        // without the extension.
        Document doc = OpenTemplate(caption, name);
        Assert.Equal(text, doc.Text);
        // The marker variable tells a new template from a modified one.
        Assert.True(HasVar(doc, marker));
        Assert.True(Host.Button("Show Tokens").Enabled);
        Assert.True(Host.Run(() => Host.Tokens.Visible));
    }

    [Fact]
    public void NewLetterOpensTheChosenTemplateForAFoundPatient() {
        // The letter keeps "[FirstName]" as typed, so this checks only that the chosen template
        // opened as the single document.
        Host.Do(() => Host.Click("New Letter"), AddInHost.Pick("Thanks"));
        Assert.Equal("Thank you, [FirstName]", Assert.Single(Docs).Text);
    }

    [Fact]
    public void EditQuestionnairesOpensTheQuestionnaireEditor() {
        string caption = null;
        // The title is read before OK is pressed, while the form is still open.
        Host.Do(() => Host.Click("Edit Questionnaires"), dialog => { caption = dialog.Text; AddInHost.Press("OK")(dialog); });
        Assert.Equal("Edit Questionnaires", caption);
    }

    [Theory]
    [InlineData("Insert Image", "Dolphin.ImageCtrl.1")]
    [InlineData("Insert Layout", "DOLLAYOUT.DolLayoutCtrl.1")]
    public void InsertAddsAnOleShapeAtTheStartOfTheSelection(string caption, string classType) {
        Host.Run(() => {
            object blank = "", missing = Missing.Value;
            Host.Word.Documents.Add(ref blank, ref missing, ref missing, ref missing);
            Host.Word.ActiveWindow.Selection.TypeText("Hello world");
            // "Hello " is six characters, so 6 to 11 selects "world". The shape is expected at a
            // collapsed range at 6, the start of the selection.
            Host.Word.ActiveWindow.Selection.SetRange(6, 11);
            Host.Click(caption);
        });
        Shape shape = Assert.Single(Docs[0].Shapes.Cast<Shape>());
        Assert.Equal(classType, shape.ClassType);
        Assert.Equal(6, shape.Anchor.Start);
        Assert.Equal(6, shape.Anchor.End);
    }

    [Fact]
    public void TokenPanelComesBackAndTypesThePickedToken() {
        Document doc = OpenTemplate("New Template", "Referral");
        Host.Run(() => {
            // Its close box only hides it, so Show Tokens can bring the same panel back.
            Host.Tokens.Close();
            Assert.False(Host.Tokens.Visible);
            Host.Click("Show Tokens");
            ListBox list = (ListBox)Host.Tokens.Controls["listBoxTokens"];
            list.SelectedItem = "[LastName]";
            // Raises the double-click directly, so it works although no real pointer is over the
            // list.
            AddInHost.DoubleClick(list);
        });
        Assert.True(Host.Run(() => Host.Tokens.Visible));
        // The freshly opened template's selection sits at its start, so the token goes in before
        // the existing text.
        Assert.Equal("[LastName]Referral for [LastName]", doc.Text);
    }

    [Theory]
    [InlineData("New Template", "Referral", "Referral for [LastName]")]
    [InlineData("Modify Template", "Thanks", "Thank you, [FirstName]")]
    public void SavingATemplateWritesItToLetterDirInsteadOfWordsSave(string caption, string name, string text) {
        // The save event that SaveAs raises must not ask for a name again.
        Document doc = OpenTemplate(caption, name);
        // The name is typed without an extension. True means the add-in cancelled Word's own save
        // and did the save itself.
        Assert.True(SaveIsCancelled(doc, AddInHost.Type("Saved " + name)));
        // The saved file holds the template's text under the typed name plus ".doc".
        Assert.Equal(text, File.ReadAllText(Path.Combine(Host.LetterDir, "Saved " + name + ".doc")));
    }

    [Fact]
    public void ClosingANewTemplateWithYesSavesItAndSwitchesTheTokensOffAfterTheLastOne() {
        // A second template stays open, so closing the first must keep the token panel.
        Document other = OpenTemplate("Modify Template", "Thanks");
        Document doc = OpenTemplate("New Template", "Referral");
        // Typing at the start makes the document unsaved, so closing it prompts.
        Host.Run(() => Host.Word.ActiveWindow.Selection.TypeText("Closed "));
        // Answers go in order: Yes to the close prompt, then a name in the save dialog that
        // follows.
        Host.Do(() => Host.Word.UserClose(doc), AddInHost.Press("Yes"), AddInHost.Type("Closed Referral"));
        Assert.Equal("Closed Referral for [LastName]", File.ReadAllText(Path.Combine(Host.LetterDir, "Closed Referral.doc")));
        Assert.Equal(new[] { other }, Docs);
        Assert.True(Host.Run(() => Host.Tokens.Visible));
        Assert.True(Host.Button("Show Tokens").Enabled);
        // Setting Saved first closes the last template without a prompt, which brings the open
        // count back to zero.
        Host.Run(() => { other.Saved = true; Host.Word.UserClose(other); });
        Assert.False(Host.Run(() => Host.Tokens.Visible));
        Assert.False(Host.Button("Show Tokens").Enabled);
    }

    [Fact]
    public void NewLetterThroughTheAutomationObjectOpensAMergedLetter() {
        AddinUtilities utilities = (AddinUtilities)Host.Runtime.GetAutomationObject(Host.AddIn);
        // Runs through Do because NewLetter opens the template dialog that Pick answers.
        Host.Do(() => utilities.NewLetter("G1", 0), AddInHost.Pick("Thanks"));
        Document doc = Assert.Single(Docs);
        Assert.Equal("Thank you, [FirstName]", doc.Text);
        // A letter carries the merged-letter marker instead of a template marker.
        Assert.True(HasVar(doc, "Imaging.Correspondence.MergedLetter"));
    }
}
