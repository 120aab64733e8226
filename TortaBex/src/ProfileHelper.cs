/*
 * Holds startup helpers: one searches the top level of the Files folder under the application base
 * directory for a file by its name without extension, and the other splits a space-separated
 * command string into language, device name and theme.
 */
using System;
using System.IO;

namespace TortaBex
{
    public class ProfileHelper
    {
        public struct CmdInfo
        {
            public string DeviceName;
            public string Language;
            public int Theme;
            public bool AutoUpdate;
            public string DevPath;
        }

        /// <summary>
        /// 查找dat文件，返回文件对应路径
        /// </summary>
        public static bool FindDatFile(string datFileName, ref string findPath)
        {
            var ret = false;
            string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + @"Files");
            foreach (string file in files)
            {
                // The first match in GetFiles order wins; if nothing matches, findPath is left
                // unchanged.
                if (Path.GetFileNameWithoutExtension(file).Trim() == datFileName)
                {
                    ret = true;
                    findPath = file;
                    break;
                }
            }
            return ret;
        }

        public static CmdInfo GetCmdInfo(string cmd)
        {
            CmdInfo cmdStruct = new CmdInfo();
            int nextSpace = cmd.IndexOf(' ');
            if (nextSpace >= 0)
            {
                cmdStruct.Language = cmd.Substring(0, nextSpace);
                cmd = cmd.Substring(nextSpace + 1);
                int spaceNo2 = cmd.IndexOf(' ');
                if (spaceNo2 > 0)
                {
                    cmdStruct.DeviceName = cmd.Substring(0, spaceNo2);
                    cmd = cmd.Substring(spaceNo2 + 1);
                    // For example, "en dev1 2" gives Language "en", DeviceName "dev1" and Theme 2.
                    // A remainder that is not a number makes this throw, and a string with fewer
                    // than two spaces leaves the later fields at their defaults.
                    cmdStruct.Theme = Convert.ToInt32(cmd);
                }
            }
            return cmdStruct;
        }
    }
}
