/*
 * Starts EvleDex.exe under Mono with bad arguments and checks the message each one prints; the
 * assembly attribute below makes every test in this assembly run one at a time.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvleDex.Tests
{
    /// <summary>
    /// EvleDex.exe started under Mono as a user starts it.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void ArgumentChecksPrintTheirMessageAndWriteNoLog()
        {
            string exe = Path.Combine(TestHelpers.Bin, "EvleDex.exe");
            string dir = TestHelpers.NewFolder();
            string script = Path.Combine(dir, "script.csv");
            File.WriteAllText(script, "");

            // With only two arguments the error level is missing, so the message about the first
            // argument is expected.
            Assert.Contains("第一引数にスクリプトファイル", TestHelpers.RunProgram(exe, script, dir));
            Assert.Contains("指定されたスクリプトファイルは存在しません。", TestHelpers.RunProgram(exe, Path.Combine(dir, "none.csv"), dir, "1"));
            Assert.Contains("指定された出力フォルダは存在しません。", TestHelpers.RunProgram(exe, script, Path.Combine(dir, "none"), "1"));
            Assert.Contains("エラーレベルは、1から3を指定ください。", TestHelpers.RunProgram(exe, script, dir, "0"));
            Assert.Contains("エラーレベルは、1から3を指定ください。", TestHelpers.RunProgram(exe, script, dir, "4"));
            // Each run above stopped at an argument check, so none may leave evledex.log in the
            // folder.
            Assert.False(File.Exists(Path.Combine(dir, "evledex.log")));
        }
    }
}
