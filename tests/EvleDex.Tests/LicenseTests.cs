/*
 * Starts the licence server script from TestHelpers.Bin on a free loopback port and points a
 * copied EvleDex.exe's config at it. It then runs a one-line script twice and reads the Shift_JIS
 * log after each run. The run with no user arguments must log the refusal with a 40-digit
 * uppercase hex identifier and never reach the script-start message. The run given a user and key
 * must log the refusal with that user name.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace EvleDex.Tests
{
    /// <summary>
    /// The licence check against stubs/license-server.py, which always refuses.
    /// </summary>
    public class LicenseTests
    {
        [Fact]
        public void RefusalIsLoggedWithTheUserAndNoScriptRuns()
        {
            // Binding port 0 lets the system pick a free port; it is read and released so the
            // server can listen on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var info = new ProcessStartInfo("python3", "\"" + Path.Combine(TestHelpers.Bin, "license-server.py") + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process server = Process.Start(info))
            {
                try
                {
                    // Blocks until the server writes its first line of output, before any copy of
                    // the program is run.
                    server.StandardOutput.ReadLine();

                    // A copy of EvleDex.exe whose config points LicenseCheckUrl at the stand-in.
                    string dir = TestHelpers.NewFolder();
                    string exe = Path.Combine(dir, "EvleDex.exe");
                    File.Copy(Path.Combine(TestHelpers.Bin, "EvleDex.exe"), exe);
                    File.WriteAllText(exe + ".config", Regex.Replace(File.ReadAllText(Path.Combine(TestHelpers.Bin, "EvleDex.exe.config")),
                        "<value>.*</value>", "<value>http://127.0.0.1:" + port + "/license/check.php</value>"));
                    string script = Path.Combine(dir, "script.csv");
                    File.WriteAllText(script, "強制終了", Encoding.GetEncoding("shift_jis"));
                    string log = Path.Combine(dir, "evledex.log");

                    TestHelpers.RunProgram(exe, script, dir, "3");
                    string machineRun = File.ReadAllText(log, Encoding.GetEncoding("shift_jis"));
                    Assert.Matches("ライセンスチェック失敗：.*「[0-9A-F]{40}」", machineRun);
                    Assert.DoesNotContain("スクリプトを実行します。", machineRun);

                    TestHelpers.RunProgram(exe, script, dir, "3", "taro", "KEY");
                    Assert.Matches("ライセンスチェック失敗：.*「taro」", File.ReadAllText(log, Encoding.GetEncoding("shift_jis")));
                }
                finally
                {
                    // Killing in finally keeps the server from outliving a failed assertion.
                    server.Kill();
                }
            }
        }
    }
}
