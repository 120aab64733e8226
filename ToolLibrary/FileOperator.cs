using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace ToolLibrary
{
    /// <summary>
    /// File helpers: a program's icon, the installed programs, and the files of a folder.
    /// </summary>
    public static class FileOperator
    {
        private const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        public static ImageSource GetIcon(string path)
        {
            using (Icon icon = Icon.ExtractAssociatedIcon(path))
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
        }

        /// <summary>
        /// The registered programs (App Paths of the machine and the user): program name, taken
        /// from the exe name, to the exe path. Entries whose file is gone are skipped.
        /// </summary>
        public static Dictionary<string, string> GetProgrammInformation()
        {
            Dictionary<string, string> programs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey appPaths = root.OpenSubKey(AppPathsKey))
                {
                    if (appPaths == null)
                    {
                        continue;
                    }
                    foreach (string name in appPaths.GetSubKeyNames())
                    {
                        using (RegistryKey app = appPaths.OpenSubKey(name))
                        {
                            string path = (app?.GetValue("") as string)?.Trim('"', ' ');
                            string programm = Path.GetFileNameWithoutExtension(name);
                            if (!string.IsNullOrEmpty(path) && File.Exists(path) && !programs.ContainsKey(programm))
                            {
                                programs.Add(programm, path);
                            }
                        }
                    }
                }
            }
            return programs;
        }

        /// <summary>
        /// The files of dir with the given extension, as full paths or bare names, optionally
        /// sorted by name and optionally including subfolders.
        /// </summary>
        public static void FindFiles(out List<string> files, string dir, string extension, bool fullPath, bool sort, bool includeSubDirectories)
        {
            files = new List<string>();
            SearchOption option = includeSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (string file in Directory.GetFiles(dir, "*." + extension, option))
            {
                files.Add(fullPath ? file : Path.GetFileName(file));
            }
            if (sort)
            {
                files.Sort(StringComparer.OrdinalIgnoreCase);
            }
        }
    }
}
