using System.Diagnostics;
using System.IO;
using System.Text;

namespace EvleDex.Tests
{
    /// <summary>
    /// What the tests share: a fresh folder, and EvleDex.exe run under Mono as a user runs it.
    /// </summary>
    internal static class TestHelpers
    {
        internal static readonly string Bin = Path.GetDirectoryName(typeof(TestHelpers).Assembly.Location);

        internal static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        /// <summary>
        /// Runs an EvleDex.exe (the one built beside the tests, or a copy) and returns what it printed.
        /// </summary>
        internal static string RunProgram(string exe, params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
