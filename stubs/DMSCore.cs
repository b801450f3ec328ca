// Stand-in for DMS.Core, the maker's library, not the library itself: the questionnaire editor only
// shows that it was opened, the patient lookup reads patients.csv in the current folder (one
// patient a line: GUID,first,middle,last), and the merge tokens are the fields that lookup returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DMS.Core {
    public interface IDolDlgs2 {
        void EditDiagnostics();
    }

    public class DolDlgs2 : IDolDlgs2 {
        public void EditDiagnostics() {
            MessageBox.Show("The questionnaire editor was opened.", "Edit Questionnaires");
        }
    }

    public static class COMWrapper {
        /// <summary>
        /// Creates the class that implements the interface type, from the assembly declaring it.
        /// </summary>
        public static object CreateInstance(Type type) {
            foreach (Type candidate in type.Assembly.GetTypes()) {
                if (candidate.IsClass && !candidate.IsAbstract && type.IsAssignableFrom(candidate))
                    return Activator.CreateInstance(candidate);
            }
            throw new ArgumentException("No class implements " + type.FullName);
        }
    }
}

namespace DMS.Core.DolFind {
    public interface IDolFindDialog {
        int DoPatientLookup(string search);
        int GetFoundPatient(int index, ref string guid, ref string first, ref string middle, ref string last);
    }

    class DolFindDialog : IDolFindDialog {
        readonly List<string[]> found = new List<string[]>();

        /// <summary>
        /// Finds the patients whose names contain search (all of them for an empty one) and
        /// returns how many there are.
        /// </summary>
        public int DoPatientLookup(string search) {
            found.Clear();
            if (File.Exists("patients.csv")) {
                foreach (string line in File.ReadAllLines("patients.csv")) {
                    string[] fields = line.Split(',');
                    if (fields.Length == 4 && string.Join(" ", fields, 1, 3).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                        found.Add(fields);
                }
            }
            return found.Count;
        }

        public int GetFoundPatient(int index, ref string guid, ref string first, ref string middle, ref string last) {
            if (index < 0 || index >= found.Count) return 0;
            guid = found[index][0];
            first = found[index][1];
            middle = found[index][2];
            last = found[index][3];
            return 1;
        }
    }
}

namespace DMS.Core.Replace {
    public static class MergeTokens {
        /// <summary>
        /// The merge tokens, one for each field of a found patient.
        /// </summary>
        public static readonly string[] Names = { "[PatientGUID]", "[FirstName]", "[MiddleName]", "[LastName]" };
    }
}
