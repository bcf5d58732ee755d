using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using WebImage.src.controller;
using WebImage.src.model.util;
using Xunit;

namespace EvleDex.Tests
{
    /// <summary>
    /// What the tests share: a fresh folder, EvleDex.exe run under Mono as a user runs it, a script
    /// run behind the licence check as Main runs it, and the judgments read back from its log.
    /// </summary>
    internal static class TestHelpers
    {
        internal static readonly string Bin = Path.GetDirectoryName(typeof(TestHelpers).Assembly.Location);

        internal static readonly string PageUrl = new Uri(Path.Combine(Bin, "page.html")).AbsoluteUri;

        /// <summary>
        /// The judgments (値判定) that must stand in the log as "resultName:result".
        /// </summary>
        internal static void AssertResults(string log, params string[] results)
        {
            foreach (string result in results)
            {
                Assert.Contains("\t" + result + "\r\n", log);
            }
        }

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

        // Mono's WinForms finishes every load on the thread that made the first control, so all
        // scripts run on this one STA thread, as they run on Main's thread in the program.
        private static readonly BlockingCollection<Action> scriptThread = StartScriptThread();

        private static BlockingCollection<Action> StartScriptThread()
        {
            var queue = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (Action action in queue.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return queue;
        }

        /// <summary>
        /// Runs the action on the script thread with evledex.log open at the given level in a fresh
        /// folder (handed to the action), and returns what the log holds; an assertion that fails
        /// inside the action fails the test.
        /// </summary>
        internal static string WithLog(string level, Action<string> action)
        {
            string dir = NewFolder();
            string log = Path.Combine(dir, "evledex.log");
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                scriptThread.Add(() =>
                {
                    LogWriter.GetInstance().Open(log, level);
                    try
                    {
                        action(dir);
                    }
                    catch (Exception ex)
                    {
                        failure = ExceptionDispatchInfo.Capture(ex);
                    }
                    LogWriter.GetInstance().Close();
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
            return File.ReadAllText(log, Encoding.GetEncoding("shift_jis"));
        }

        /// <summary>
        /// Runs the script lines with ScriptService as Main does, and returns what evledex.log holds.
        /// </summary>
        internal static string RunScript(string level, params string[] lines)
        {
            return WithLog(level, dir =>
            {
                string script = Path.Combine(dir, "script.csv");
                File.WriteAllText(script, string.Join("\r\n", lines), Encoding.GetEncoding("shift_jis"));
                try
                {
                    new ScriptService().ExecScript(script, dir);
                }
                catch (Exception ex)
                {
                    LogWriter.GetInstance().Write(1, 0, "スクリプト実行中に例外が発生しました。", ex);
                }
            });
        }
    }
}
