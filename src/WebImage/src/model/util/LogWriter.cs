/*
 * Writes timestamped, tab-separated log entries to the console and, once Open has succeeded, also
 * to a Shift_JIS log file. One shared instance is reached through GetInstance. Open sets the file
 * threshold and must come before Write for anything to reach the file, and Close releases the
 * file. Every entry goes to the console whatever its level. Only entries at or below the chosen
 * level go to the file.
 */
using System;
using System.IO;
using System.Text;

namespace WebImage.src.model.util {
    class LogWriter {
        public const int OUT_LEVEL_ERROR = 1;

        public const int OUT_LEVEL_WARN = 2;

        public const int OUT_LEVEL_INFO = 3;

        private static LogWriter logWriter;

        private string[] LEVEL_STRING = { "エラー", "警告", "情報" };

        private StreamWriter writer = null;

        private int out_level = OUT_LEVEL_ERROR;

        public bool Open(string logFilePath, string out_level_str) {
            try {
                // A failed parse leaves out_level at 0, which the range check below then rejects.
                Int32.TryParse(out_level_str, out this.out_level);
                if (this.out_level != OUT_LEVEL_ERROR && this.out_level != OUT_LEVEL_WARN && this.out_level != OUT_LEVEL_INFO) {
                    Console.WriteLine("エラーレベルは、1から3を指定ください。");
                    return false;
                }
                this.writer = new StreamWriter(logFilePath, false, Encoding.GetEncoding("shift_jis"));
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }

        public void Close() {
            if (writer != null) {
                this.writer.Close();
            }
        }

        public static LogWriter GetInstance() {
            if (logWriter == null) {
                logWriter = new LogWriter();
            }
            return logWriter;
        }

        public void Write(int logLevel, int line, string message, Exception exception) {
            DateTime now = DateTime.Now;
            string lineStr = "";
            if (line != 0) {
                lineStr = line.ToString() + "行目";
            }
            string writeStr = now.ToString("yyyy/MM/dd HH:mm:ss.fff") + "\t" + LEVEL_STRING[logLevel - 1] + "\t" + lineStr + "\t" + message;
            if (exception != null) {
                writeStr = writeStr + "\r\n" + exception.ToString();
            }
            Console.WriteLine(writeStr);
            // Lower numbers are more severe. With out_level 2, errors (1) and warnings (2) reach
            // the file, but info (3) only reaches the console.
            if (out_level >= logLevel) {
                if (this.writer != null) {
                    this.writer.Write(writeStr + "\r\n");
                }
            }
        }
    }
}
