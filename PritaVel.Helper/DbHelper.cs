using System;
using Microsoft.Data.Sqlite;
using PritaVel.Entity;

namespace PritaVel.Helper
{
    /// <summary>
    /// 数据库访问。The database is SQLite, created from PritaVel.sql.
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// 企业默认设定的型号（无型号ALL优先）
        /// </summary>
        public const string ModelAll = "ALL";

        /// <summary>
        /// 系统默认设定的企业号
        /// </summary>
        private const string SysDefaultEnterpriseNumber = "0";

        /// <summary>
        /// The database to use; by default PritaVel.db in the current directory.
        /// </summary>
        public static string ConnectionString { get; set; } = "Data Source=PritaVel.db";

        /// <summary>
        /// The printer row; an empty PrinterAccounting when there is none.
        /// </summary>
        public static PrinterAccounting GetPrinterByIp(string ip)
        {
            var printer = new PrinterAccounting();
            Query("SELECT ip, counter_setting_id, is_monitor FROM printer WHERE ip = @p0", reader =>
            {
                printer.PrinterIp = reader.GetString(0);
                printer.CounterSettingId = reader.IsDBNull(1) ? null : reader.GetString(1);
                printer.IsMonitor = reader.GetInt32(2).ToString();
            }, ip);
            return printer;
        }

        public static CounterSetting GetCounterSettingsTop1FromCustomerSettingByPK(string cid)
        {
            return GetCounterSetting("SELECT * FROM customer_counter_setting WHERE cid = @p0", cid);
        }

        public static CounterSetting GetCounterSettingsTop1FromSysSetting(string enterpriseNumber, string model)
        {
            return GetCounterSetting("SELECT * FROM sys_counter_setting WHERE enterprise_number = @p0 AND model = @p1"
                + " ORDER BY updated_date DESC, created_date DESC LIMIT 1", enterpriseNumber, model);
        }

        public static CounterSetting GetCounterSettingsAllModelDefaultFromSysSetting(string enterpriseNumber)
        {
            return GetCounterSettingsTop1FromSysSetting(enterpriseNumber, ModelAll);
        }

        public static CounterSetting GetCounterSettingsOfSysDefault()
        {
            return GetCounterSettingsTop1FromSysSetting(SysDefaultEnterpriseNumber, ModelAll);
        }

        /// <summary>
        /// The newest stored licence; null when none is stored.
        /// </summary>
        public static string GetLicense()
        {
            string license = null;
            Query("SELECT license_code FROM license ORDER BY created_date DESC, rowid DESC LIMIT 1",
                reader => license = reader.GetString(0));
            return license;
        }

        public static int GetMonitoredPrinterCount()
        {
            var count = 0;
            Query("SELECT COUNT(*) FROM printer WHERE is_monitor = 1", reader => count = reader.GetInt32(0));
            return count;
        }

        /// <summary>
        /// The first row as a CounterSetting, columns matched to properties by name; an empty
        /// CounterSetting, whose cid is null, when there is none.
        /// </summary>
        private static CounterSetting GetCounterSetting(string sql, params object[] values)
        {
            var setting = new CounterSetting();
            Query(sql, reader =>
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var property = typeof(CounterSetting).GetProperty(reader.GetName(i));
                    if (property != null && !reader.IsDBNull(i))
                    {
                        property.SetValue(setting, property.PropertyType == typeof(string)
                            ? (object)reader.GetString(i)
                            : reader.GetDateTime(i));
                    }
                }
            }, values);
            return setting;
        }

        /// <summary>
        /// Runs the query with the values as parameters @p0, @p1, ... and reads its first row.
        /// </summary>
        private static void Query(string sql, Action<SqliteDataReader> readFirstRow, params object[] values)
        {
            using (var connection = new SqliteConnection(ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }

                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        readFirstRow(reader);
                    }
                }
            }
        }
    }
}
