using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Data.Sqlite;
using PritaVel.Helper;
using Xunit;

// The helpers keep per-process caches and share one database and registry, so tests run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PritaVel.Tests
{
    /// <summary>
    /// One database for the test run, built from the schema that ships with the Helper.
    /// </summary>
    public static class TestDatabase
    {
        static TestDatabase()
        {
            var path = Path.Combine(Path.GetTempPath(), string.Format("pritavel-test-{0}.db", Guid.NewGuid()));
            DbHelper.ConnectionString = "Data Source=" + path;
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PritaVel.sql")));
        }

        public static void Execute(string sql, params object[] values)
        {
            using (var connection = new SqliteConnection(DbHelper.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Starts the snmpd printer stand-ins from stubs/printers for the tests that use them: the colour
    /// printer on 127.0.0.2, the mono printer on 127.0.0.3, the label printer on 127.0.0.5; 127.0.0.4
    /// has no agent. Counter settings come from the test database, with an enterprise-367 row for the
    /// colour printer's vendor counters.
    /// </summary>
    public class PrinterStandIns : IDisposable
    {
        public const string Colour = "127.0.0.2";
        public const string Mono = "127.0.0.3";
        public const string Silent = "127.0.0.4";
        public const string Label = "127.0.0.5";
        private const string VendorCounter = "1.3.6.1.4.1.367.3.2.1.2.19.5.1.9.";

        public PrinterStandIns()
        {
            TestDatabase.Execute("INSERT INTO sys_counter_setting (cid, enterprise_number, model, oid_copy_bw, oid_print_bw,"
                + " oid_copy_color, oid_print_color, oid_total_color) VALUES ('367', '367', 'ALL', @p0, @p1, @p2, @p3, @p4)",
                VendorCounter + 1, VendorCounter + 2, VendorCounter + 3, VendorCounter + 4, VendorCounter + 5);
            Run("start");
        }

        public void Dispose()
        {
            Run("stop");
            TestDatabase.Execute("DELETE FROM sys_counter_setting WHERE cid = '367'");
        }

        private static void Run(string command)
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "stubs", "printers", "printers.sh")))
            {
                directory = directory.Parent;
            }
            var script = Path.Combine(directory.FullName, "stubs", "printers", "printers.sh");
            using (var process = Process.Start(new ProcessStartInfo("bash", string.Format("\"{0}\" {1}", script, command)) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }

    [CollectionDefinition("printers")]
    public class PrinterCollection : ICollectionFixture<PrinterStandIns>
    {
    }
}
