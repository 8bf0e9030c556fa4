/*
 * Appends timestamped lines to one log file per day under a Logs folder in the current directory.
 * Old files are pruned once, when the shared instance is first created. Every failure is
 * swallowed, so logging never throws into the caller.
 */
using System;
using System.IO;

namespace milaZa
{
    public class LogUtil
    {
        private static LogUtil SingleTon = null;

        private LogUtil()
        {
            DirectoryInfo directory = new DirectoryInfo(Path.Combine(Environment.CurrentDirectory, "Logs"));
            try
            {
                if (directory.Exists)
                {
                    FileInfo[] files = directory.GetFiles();
                    if (files != null)
                    {
                        // Dates are compared as yyyyMMdd strings, whose text order matches date
                        // order. A file last written four days ago sorts lower and is deleted; one
                        // written exactly three days ago is equal and kept.
                        string deletedate = DateTime.Today.AddDays(-3).ToString("yyyyMMdd");

                        foreach (var file in files)
                        {
                            if (deletedate.CompareTo(file.LastWriteTime.ToString("yyyyMMdd")) > 0)
                                file.Delete();
                        }
                    }
                }
            }
            catch { }
        }

        public static LogUtil Instance()
        {
            if (SingleTon == null)
            {
                SingleTon = new LogUtil();
            }
            return SingleTon;
        }

        public void Log(string str)
        {
            string folder = Path.Combine(Environment.CurrentDirectory, "Logs");
            // The file name comes from today's date, so entries after midnight go to a new file.
            // The folder is created on demand if it does not exist.
            string path = folder + "\\Log_" + DateTime.Today.ToString("yyyyMMdd") + ".log";

            DirectoryInfo directory = new DirectoryInfo(folder);
            FileInfo file = new FileInfo(path);
            try
            {
                if (!directory.Exists)
                {
                    Directory.CreateDirectory(folder);
                }

                string _str = string.Format("{0}: \t{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), str);

                if (!file.Exists)
                {
                    using (StreamWriter sw = new StreamWriter(path))
                    {
                        sw.WriteLine(_str);
                        sw.Close();
                    }
                }
                else
                {
                    using (StreamWriter sw = File.AppendText(path))
                    {
                        sw.WriteLine(_str);
                        sw.Close();
                    }
                }
            }
            catch { }
        }
    }
}
