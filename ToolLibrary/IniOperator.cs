/*
 * Treats an ini file as a list of lines that is read again on every call. GetValue and SetValue
 * both locate the entry through FindKey, and SetValue then rewrites the whole file. Section and
 * key names match without regard to case, and lines before the first header are never searched.
 */
using System.Collections.Generic;
using System.IO;

namespace ToolLibrary
{
    /// <summary>
    /// Reads and writes "key=value" entries under "[section]" headers of one ini file. A missing
    /// file, section or key reads as the default; SetValue creates what is missing.
    /// </summary>
    public class IniOperator
    {
        private readonly string _path;

        public IniOperator(string path)
        {
            _path = path;
        }

        public string GetValue(string section, string key, string defaultValue)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key, out _);
            // Only the text after the first '=' is taken and trimmed, so "a = b=c" yields "b=c".
            return index < 0 ? defaultValue : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        public void SetValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int sectionEnd;
            // sectionEnd lies just past the section's last non-blank line, so a new key goes
            // before any blank lines that follow it.
            int index = FindKey(lines, section, key, out sectionEnd);
            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, key + "=" + value);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            // The whole list is written back, replacing the file or creating it if it was missing.
            File.WriteAllLines(_path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(_path) ? new List<string>(File.ReadAllLines(_path)) : new List<string>();
        }

        /// <summary>
        /// Index of the key's line, or -1. sectionEnd is the index after the section's last entry,
        /// or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (inSection)
                    {
                        // Reaching the next header ends the search of the matching section, so
                        // only the first section with that name is ever read or extended.
                        return -1;
                    }
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, System.StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (inSection && line.Length > 0)
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                    // Any non-blank line in the section moves the insertion point past it,
                    // including a line with no '='.
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}
