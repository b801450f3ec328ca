using System;
using System.IO;

namespace Imaging.Utility {
    /// <summary>
    /// Reads values from an INI file ("[Section]" headers, "Key=Value" lines, ";" comments).
    /// Section and key names are matched without regard to case.
    /// </summary>
    public class IniClass {
        private string _path;

        public IniClass(string path) {
            _path = path;
        }

        /// <summary>
        /// Returns the trimmed value of key in section, or def when the file, section or key is
        /// missing. The file is read on every call, so changes to it are seen at once.
        /// </summary>
        public string IniReadValue(string section, string key, string def) {
            if (!File.Exists(_path)) {
                return def;
            }
            string current = null;
            foreach (string raw in File.ReadAllLines(_path)) {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) {
                    current = line.Substring(1, line.Length - 2).Trim();
                } else if (!line.StartsWith(";") && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)) {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) {
                        return line.Substring(eq + 1).Trim();
                    }
                }
            }
            return def;
        }
    }
}
