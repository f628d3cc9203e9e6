/*
 * Appends timestamped lines to one of three text logs (mail, mail report, SNMP) in a Logs folder
 * under the process's current working directory, creating the folder when needed. The three
 * methods are identical except for the file name: each opens the file, appends one line as
 * "[yyyy-MM-dd HH:mm:ss] - info" and closes it. A file larger than 10 MiB is deleted before the
 * write, so the line starts a new file.
 */
using System;
using System.IO;

namespace PritaVel.Helper
{
    public class LogHelper
    {
        public static void WriteMailLogToFile(string info)
        {
            // Environment.CurrentDirectory is the process working directory, which need not be the
            // executable's folder, so logs go wherever the process was started from.
            var logsDirectoryPath = Path.Combine(Environment.CurrentDirectory, "Logs");
            if (!Directory.Exists(logsDirectoryPath))
            {
                Directory.CreateDirectory(logsDirectoryPath);
            }

            var logFilePath = Path.Combine(logsDirectoryPath, "MailLogs.txt");

            if (File.Exists(logFilePath))
            {
                var vFileInfo = new FileInfo(logFilePath);
                // 10485760 bytes is 10 × 1024 × 1024; no older entries are kept once the limit is
                // passed.
                if (vFileInfo.Length > 10485760) //10M
                {
                    try
                    {
                        // If the delete fails, the error is ignored and the line is appended to
                        // the oversized file instead.
                        File.Delete(logFilePath);
                    }

                    catch (Exception)
                    {
                        //未处理
                    }
                }
            }

            // The true argument opens in append mode, creating the file if it is absent.
            using (var sw = new StreamWriter(logFilePath, true))
            {
                sw.WriteLine(string.Format("[{0}] - {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), info));
            }
        }

        public static void WriteMailReportLogToFile(string info)
        {
            var logsDirectoryPath = Path.Combine(Environment.CurrentDirectory, "Logs");
            if (!Directory.Exists(logsDirectoryPath))
            {
                Directory.CreateDirectory(logsDirectoryPath);
            }

            var logFilePath = Path.Combine(logsDirectoryPath, "MailReportLogs.txt");

            if (File.Exists(logFilePath))
            {
                var vFileInfo = new FileInfo(logFilePath);
                if (vFileInfo.Length > 10485760) //10M
                {
                    try
                    {
                        File.Delete(logFilePath);
                    }

                    catch (Exception)
                    {
                        //未处理
                    }
                }
            }

            using (var sw = new StreamWriter(logFilePath, true))
            {
                sw.WriteLine(string.Format("[{0}] - {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), info));
            }
        }

        public static void WriteSnmpLogToFile(string info)
        {
            var logsDirectoryPath = Path.Combine(Environment.CurrentDirectory, "Logs");
            if (!Directory.Exists(logsDirectoryPath))
            {
                Directory.CreateDirectory(logsDirectoryPath);
            }

            var logFilePath = Path.Combine(logsDirectoryPath, "SnmpLogs.txt");

            if (File.Exists(logFilePath))
            {
                var vFileInfo = new FileInfo(logFilePath);
                if (vFileInfo.Length > 10485760) //10M
                {
                    try
                    {
                        File.Delete(logFilePath);
                    }

                    catch (Exception)
                    {
                        //未处理
                    }
                }
            }

            using (var sw = new StreamWriter(logFilePath, true))
            {
                sw.WriteLine(string.Format("[{0}] - {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), info));
            }
        }
    }
}
