using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvleDex.Tests
{
    /// <summary>
    /// Job 1: EvleDex.exe started under Mono as a user starts it.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Runs the built EvleDex.exe (beside this test assembly, or the given copy) and returns what it printed.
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

        [Fact]
        public void ArgumentChecksPrintTheirMessageAndWriteNoLog()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "EvleDex.exe");
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string script = Path.Combine(dir, "script.csv");
            File.WriteAllText(script, "");

            Assert.Contains("第一引数にスクリプトファイル", RunProgram(exe, script, dir));
            Assert.Contains("指定されたスクリプトファイルは存在しません。", RunProgram(exe, Path.Combine(dir, "none.csv"), dir, "1"));
            Assert.Contains("指定された出力フォルダは存在しません。", RunProgram(exe, script, Path.Combine(dir, "none"), "1"));
            Assert.Contains("エラーレベルは、1から3を指定ください。", RunProgram(exe, script, dir, "0"));
            Assert.Contains("エラーレベルは、1から3を指定ください。", RunProgram(exe, script, dir, "4"));
            Assert.False(File.Exists(Path.Combine(dir, "evledex.log")));
        }
    }
}
