/*
 * Runs each of LogHelper's three file writers through the same two checks by MemberData: lines are
 * appended under a timestamp prefix, and a file already over 10 MiB is started afresh on the next
 * write. LogFile, from the TempDirectory base, gives each log's path.
 */
using System;
using System.IO;
using PritaVel.Helper;
using Xunit;

namespace PritaVel.Tests
{
    public class LogHelperTests : TempDirectory
    {
        public static readonly TheoryData<string> Files = new TheoryData<string> { "MailLogs.txt", "MailReportLogs.txt", "SnmpLogs.txt" };

        private static void Write(string file, string text)
        {
            // Any name other than the first two goes to the SNMP writer.
            switch (file)
            {
                case "MailLogs.txt":
                    LogHelper.WriteMailLogToFile(text);
                    break;
                case "MailReportLogs.txt":
                    LogHelper.WriteMailReportLogToFile(text);
                    break;
                default:
                    LogHelper.WriteSnmpLogToFile(text);
                    break;
            }
        }

        [Theory]
        [MemberData(nameof(Files))]
        public void Writer_AppendsTimestampedLinesUnderLogs(string file)
        {
            Write(file, "first line");
            Write(file, "second line");

            var lines = File.ReadAllLines(LogFile(file));
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\[\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\] - first line$", lines[0]);
            Assert.EndsWith("] - second line", lines[1]);
            // The 19 characters after "[" are the timestamp, which must fall within the last
            // minute.
            Assert.InRange(DateTime.Parse(lines[1].Substring(1, 19)), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Theory]
        [MemberData(nameof(Files))]
        public void Writer_StartsAFileOver10MiBAfresh(string file)
        {
            Directory.CreateDirectory("Logs");
            // A file of exactly 10485760 bytes is not yet over the limit, so "kept" is appended;
            // once it is larger, the next write leaves a single line.
            File.WriteAllBytes(LogFile(file), new byte[10485760]);
            Write(file, "kept");
            Assert.True(new FileInfo(LogFile(file)).Length > 10485760);

            Write(file, "fresh");

            Assert.Single(File.ReadAllLines(LogFile(file)));
        }
    }
}
