using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;

namespace Imaging.Correspondence {
    /// <summary>
    /// The automation object that the add-in hands to COM clients. It forwards their calls to the
    /// loaded add-in.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AddinUtilities {
        public void NewLetter(string patGUID, int timepoint) {
            Globals.DolphinAddIn.NewLetter(patGUID, timepoint);
        }

        public Word.Document MergeLetter(string patGUID, int timepoint, string template, bool showWizard) {
            return Globals.DolphinAddIn.MergeLetter(patGUID, timepoint, template, showWizard);
        }

        public string SelectTemplate() {
            return Globals.DolphinAddIn.SelectTemplate();
        }
    }
}
