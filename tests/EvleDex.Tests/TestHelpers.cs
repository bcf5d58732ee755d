using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using WebImage.src.controller;
using WebImage.src.model.util;

namespace EvleDex.Tests
{
    /// <summary>
    /// What the tests share: a fresh folder, EvleDex.exe run under Mono as a user runs it, and a
    /// script run behind the licence check as Main runs it.
    /// </summary>
    internal static class TestHelpers
    {
        internal static readonly string Bin = Path.GetDirectoryName(typeof(TestHelpers).Assembly.Location);

        internal static readonly string PageUrl = new Uri(Path.Combine(Bin, "page.html")).AbsoluteUri;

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
        /// Runs the script lines with ScriptService, logging at the given level as Main does, and
        /// returns what evledex.log holds.
        /// </summary>
        internal static string RunScript(string level, params string[] lines)
        {
            string dir = NewFolder();
            string script = Path.Combine(dir, "script.csv");
            string log = Path.Combine(dir, "evledex.log");
            File.WriteAllText(script, string.Join("\r\n", lines), Encoding.GetEncoding("shift_jis"));
            using (var done = new ManualResetEventSlim())
            {
                scriptThread.Add(() =>
                {
                    LogWriter.GetInstance().Open(log, level);
                    try
                    {
                        new ScriptService().ExecScript(script, dir);
                    }
                    catch (Exception ex)
                    {
                        LogWriter.GetInstance().Write(1, 0, "スクリプト実行中に例外が発生しました。", ex);
                    }
                    LogWriter.GetInstance().Close();
                    done.Set();
                });
                done.Wait();
            }
            return File.ReadAllText(log, Encoding.GetEncoding("shift_jis"));
        }
    }
}
