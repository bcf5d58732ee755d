/*
 * Console entry point that checks its arguments (script file, output folder, log level, and
 * optionally a user name and key) and opens the log in the output folder. It then asks an online
 * license service whether to proceed, and runs the script through ScriptService only for an OK or
 * UNKNOWN answer. LicenseCheck identifies the machine by a SHA-1 hash of its network adapter
 * addresses and reads the JSON reply into ServiceResult, with GetHashString doing the hashing.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using WebImage.src.controller;
using WebImage.src.model.util;

namespace WebImageUtils
{
    static class Program
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5351:DoNotUseBrokenCryptographicAlgorithms", Justification = "ライセンスコード作成の都合上")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1806")]
        [STAThread]
        static void Main(string[] args)
        {
            // Three to six arguments are accepted. The first three are required and are checked in
            // order.
            if (args.Length < 3 || args.Length > 6)
            {
                System.Console.WriteLine("第一引数にスクリプトファイル、第二引数に出力先フォルダ、第三引数にエラーレベルを指定する。");
                System.Console.WriteLine(@"EvleDex.exe script.csv C:\tmp 1");
                return;
            }
            if (!System.IO.File.Exists(args[0]))
            {
                System.Console.WriteLine("指定されたスクリプトファイルは存在しません。");
                return;
            }
            if (!System.IO.Directory.Exists(args[1]))
            {
                System.Console.WriteLine("指定された出力フォルダは存在しません。");
                return;
            }

            //スクリプト、エラーレベルを指定し、ログ出力を開始する
            if (LogWriter.GetInstance().Open(args[1] + @"\evledex.log", args[2]) == false)
            {
                // If the log cannot be opened, the program ends without running anything.
                return;
            }
            ServiceResult licenseDto = LicenseCheck(args);
            // A null result or any other checkResult skips the script and logs errorMsg instead.
            if (licenseDto != null && ("OK".Equals(licenseDto.checkResult) || "UNKNOWN".Equals(licenseDto.checkResult)))
            {
                LogWriter.GetInstance().Write(3, 0, "スクリプトを実行します。", null);

                ScriptService service = new ScriptService();
                // Script exceptions are caught and logged so the completion message and Close
                // still run.
                try
                {
                    service.ExecScript(args[0], args[1]);
                }
                catch (Exception ex)
                {
                    LogWriter.GetInstance().Write(1, 0, "スクリプト実行中に例外が発生しました。", ex);
                }

                LogWriter.GetInstance().Write(3, 0, "スクリプトを実行しました。", null);
            }
            else
            {
                LogWriter.GetInstance().Write(1, 0, "ライセンスチェック失敗：" + (licenseDto != null ? licenseDto.errorMsg : null), null);
            }

            LogWriter.GetInstance().Close();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5351:DoNotUseBrokenCryptographicAlgorithms", Justification = "ライセンスコード作成の都合上")]
        private static ServiceResult LicenseCheck(string[] args)
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            string strMac = "";
            foreach (NetworkInterface adapter in adapters)
            {
                PhysicalAddress physicalAddress = adapter.GetPhysicalAddress();
                // Every adapter's address, including empty ones, is joined with a trailing comma
                // in the order GetAllNetworkInterfaces returns them. Adding or removing an adapter
                // therefore changes the code.
                strMac += physicalAddress.ToString() + ",";
            }
            // The hash gives a 40-character uppercase hex code, used as the unique code and by
            // default also as user name and key.
            string uniqueCode = GetHashString<SHA1CryptoServiceProvider>(strMac);

            string userName = uniqueCode;
            string autenticationKey = uniqueCode;
            // Only exactly five arguments replace the user name and key with the fourth and fifth
            // arguments.
            if (args.Length == 5)
            {
                userName = args[3];
                autenticationKey = args[4];
            }

            // Each value is escaped with EscapeDataString so characters such as & or = cannot
            // break the query.
            WebRequest request = System.Net.WebRequest.Create(EvleDex.Properties.Settings.Default.LicenseCheckUrl + "?applicationId=EvleDex&itemId=main&userId=" + Uri.EscapeDataString(userName)
                + "&uniqCd=" + Uri.EscapeDataString(uniqueCode) + "&autenticationKey=" + Uri.EscapeDataString(autenticationKey));
            request.Headers.Add("Accept-Language:ja,en-us;q=0.7,en;q=0.3");

            // GetResponse throws a WebException on a network failure or an HTTP error status. The
            // body is read as JSON into ServiceResult.
            using (WebResponse response = request.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(ServiceResult));
                    return (ServiceResult)jsonSerializer.ReadObject(stream);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:オブジェクトを 2 回破棄しないでください")]
        public static string GetHashString<T>(string text)
            where T : HashAlgorithm, new()
        {
            // バイト型配列に変換
            byte[] bytes = Encoding.UTF8.GetBytes(text);

            // ハッシュ値を取得
            T t = new T();
            byte[] hash = t.ComputeHash(bytes);
            // Clear releases the algorithm's resources once the hash is computed.
            t.Clear();

            StringBuilder result = new StringBuilder();

            // X2 writes two uppercase hex digits per byte, so byte 10 becomes 0A and a 20-byte
            // SHA-1 hash becomes 40 characters.
            foreach (byte temp in hash)
            {
                // 16進数に変換
                result.Append(temp.ToString("X2"));
            }

            return (result.ToString()); // 列挙した文字列を返す
        }
    }

    /// <summary>
    /// Properties map to JSON keys of the same names, and keys absent from the reply leave the
    /// property null.
    /// </summary>
    [DataContract]
    public class ServiceResult
    {
        [DataMember]
        public string checkResult
        {
            get;
            set;
        }
        [DataMember]
        public string expirationDate
        {
            get;
            set;
        }
        [DataMember]
        public string licenseNum
        {
            get;
            set;
        }
        [DataMember]
        public string errorMsg
        {
            get;
            set;
        }
    }
}
