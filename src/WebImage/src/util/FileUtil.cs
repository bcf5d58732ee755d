/*
 * Creates a fresh timestamp-named working directory under a given root, falling back to the
 * current directory when the root is null or missing.
 */
using System;
using System.IO;

namespace WebImage.src.util
{
    class FileUtil
    {
        /**
         * 一時ディレクトリを作成し、作成先のディレクトリを返す
         **/
        public static string CreateTmpDir(string rootDir)
        {
            if (rootDir == null || !Directory.Exists(rootDir))
            {
                rootDir = Directory.GetCurrentDirectory();
            }

            string newTmpDir = "";
            do
            {
                DateTime nowTime = System.DateTime.Now;
                // The escaped backslash nests a time-with-milliseconds folder inside a date
                // folder, and CreateDirectory makes both.
                newTmpDir = rootDir + @"\" + nowTime.ToString(@"yyyyMMdd\\HHmmssfff");
            }
            while (Directory.Exists(newTmpDir));

            Directory.CreateDirectory(newTmpDir);

            return newTmpDir;
        }
    }
}
