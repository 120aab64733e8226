/*
 * Starts FileAccess.exe under mono with a single folder argument, then inspects its stderr and
 * exit code. For a folder that exists, the GetAccessControl call must be named in stderr. For a
 * folder that does not exist, the process must still exit with code 0.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CaldeLor.Tests
{
    // FileAccess.exe DIR, run as the program is run here: under Mono, where folder ACLs don't exist.
    public class FileAccessTests
    {
        private static Process Run(string arg)
        {
            // FileAccess.exe is expected to sit next to the test assembly.
            var exe = Path.Combine(System.AppContext.BaseDirectory, "FileAccess.exe");
            var p = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" \"{arg}\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // The caller reads the redirected output and ExitCode only after the process has
            // ended.
            p.WaitForExit();
            return p;
        }

        [Fact]
        public void ExistingFolder_ReachesTheAclCall_MissingFolderIsOnlyLogged()
        {
            // A freshly created random folder under the temp path gives a path that exists;
            // appending "-missing" gives one that does not.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var granted = Run(dir);
            Assert.Contains("GetAccessControl", granted.StandardError.ReadToEnd());

            var missing = Run(dir + "-missing");
            Assert.Equal(0, missing.ExitCode);
        }
    }
}
