using System.IO;
using System.Text;

namespace TortaBex
{
    /// <summary>
    /// Reads "key=value" lines of a [section] of an ini file written in the system code page.
    /// </summary>
    public class IniOperate
    {
        private readonly string _path;

        public IniOperate(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The value after the first '=', or "" when the section or the key is missing.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            string current = null;
            foreach (string line in File.ReadAllLines(_path, Encoding.Default))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                    current = text.Substring(1, text.Length - 2);
                else if (current == section && text.IndexOf('=') > 0 && text.Substring(0, text.IndexOf('=')).Trim() == key)
                    return text.Substring(text.IndexOf('=') + 1).Trim();
            }
            return "";
        }
    }
}
