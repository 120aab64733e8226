/*
 * Grants the Everyone and Users groups inherited full-control allow rules on a directory, if it
 * exists, taken from the first argument or else the current directory. Results go only to
 * Debugger.Log, so they are seen only by an attached debugger or debug listener.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;

namespace FileAccess
{
    internal class Program
    {
        public static void DebugString(params string[] values)
        {
            // Throws when called with no values; further values are comma-joined, so ("a","b")
            // logs "[TgDriver] a,b".
            var str = "[TgDriver] " + values[0];
            for (var i = 1; i < values.Length; i++)
                str = str + "," + values[i];
            Debugger.Log(0, null, str);
        }

        private static void Main(string[] args)
        {
            string appDirectory = "";
            if (args.Length != 0)
                appDirectory = string.Format("{0}", args[0]).Replace("\"", "");
            else
                appDirectory = Directory.GetCurrentDirectory();

            if (Directory.Exists(appDirectory))
            {
                DebugString(string.Format("Set File Access, App Directory={0}", appDirectory));
                AddSecurity(appDirectory);
            }
            else
                DebugString(string.Format("Set File Access Fail! App Directory do not exsit! - {0}", appDirectory));
        }

        public static void AddSecurity(string dirPath)
        {
            var dInfo = new DirectoryInfo(dirPath);
            var dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
            // With PropagationFlags.None, these flags make both rules cover the folder, its
            // subfolders and its files.
            var inherit = InheritanceFlags.ContainerInherit |
                          InheritanceFlags.ObjectInherit;
            var everyoneRule =
                new FileSystemAccessRule(
                    "Everyone", FileSystemRights.FullControl, inherit,
                    PropagationFlags.None, AccessControlType.Allow);
            var usersRule =
                new FileSystemAccessRule(
                    "Users", FileSystemRights.FullControl, inherit,
                    PropagationFlags.None, AccessControlType.Allow);
            bool bModify;
            dSecurity.ModifyAccessRule(AccessControlModification.Add, everyoneRule,
                out bModify);
            dSecurity.ModifyAccessRule(AccessControlModification.Add, usersRule,
                out bModify);
            // The added rules exist only in memory until this call writes them; the bModify
            // results are ignored.
            dInfo.SetAccessControl(dSecurity);
        }
    }
}
