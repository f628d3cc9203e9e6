/*
 * Pins the order in which CounterSettingHelper.GetPrinterCounterSetting picks a setting for an
 * address, enterprise number and model, how it fills and tidies the fields it returns, and how
 * RefreshCounterSetting gets past the cache. Every test writes its rows through TestDatabase
 * before its first lookup, so the first cached answer is built from those rows.
 */
using PritaVel.Helper;
using Xunit;

namespace PritaVel.Tests
{
    /// <summary>
    /// CounterSettingHelper through DbHelper; each test has its own addresses and enterprise numbers,
    /// since the helper caches per process.
    /// </summary>
    public class CounterSettingHelperTests
    {
        [Fact]
        public void GetPrinterCounterSetting_PrefersCustomerThenModelThenEnterpriseAllThenSystemDefault()
        {
            TestDatabase.Execute("INSERT INTO customer_counter_setting (cid, enterprise_number, model) VALUES ('c9001', '9001', 'M1')");
            TestDatabase.Execute("INSERT INTO printer (ip, counter_setting_id) VALUES ('10.1.0.1', 'c9001')");
            // Two system rows match 9001/M1 exactly and the later updated_date wins; the ALL row
            // only serves a model without an exact row, as M2 shows.
            TestDatabase.Execute("INSERT INTO sys_counter_setting (cid, enterprise_number, model, updated_date) VALUES"
                + " ('s9001-old', '9001', 'M1', '2020-01-01 00:00:00'), ('s9001-new', '9001', 'M1', '2024-01-01 00:00:00'),"
                + " ('s9001-all', '9001', 'ALL', NULL)");

            Assert.Equal("c9001", CounterSettingHelper.GetPrinterCounterSetting("10.1.0.1", "9001", "M1").cid);
            Assert.Equal("s9001-new", CounterSettingHelper.GetPrinterCounterSetting("10.1.0.2", "9001", "M1").cid);
            Assert.Equal("s9001-all", CounterSettingHelper.GetPrinterCounterSetting("10.1.0.3", "9001", "M2").cid);
            // Enterprise 9002 has no row of its own and gets the setting whose cid is "0";
            // enterprise "-1" gets a setting whose cid is null.
            Assert.Equal("0", CounterSettingHelper.GetPrinterCounterSetting("10.1.0.4", "9002", "M1").cid);
            Assert.Null(CounterSettingHelper.GetPrinterCounterSetting("10.1.0.5", "-1", "M1").cid);
        }

        [Fact]
        public void GetPrinterCounterSetting_FillsEmptyFieldsFromTheSystemDefaultAndTrimsTheLastDot()
        {
            // oid_total ends in a dot that the helper strips; oid_name is not set in this row yet
            // comes back filled, while oid_copy_bw stays null.
            TestDatabase.Execute("INSERT INTO sys_counter_setting (cid, enterprise_number, model, oid_sn, oid_total)"
                + " VALUES ('s9003', '9003', 'ALL', '1.2.3.5', '1.2.3.6.')");

            var setting = CounterSettingHelper.GetPrinterCounterSetting("10.1.0.6", "9003", "M1");

            Assert.Equal("1.2.3.5", setting.oid_sn);
            Assert.Equal("1.2.3.6", setting.oid_total);
            Assert.Equal("1.3.6.1.2.1.1.5.0", setting.oid_name);
            Assert.Null(setting.oid_copy_bw);
        }

        [Fact]
        public void RefreshCounterSetting_ReadsAChangeThatTheCacheKeepsOut()
        {
            TestDatabase.Execute("INSERT INTO sys_counter_setting (cid, enterprise_number, model, oid_total) VALUES ('s9004', '9004', 'ALL', '1.2.3.7')");
            Assert.Equal("1.2.3.7", CounterSettingHelper.GetPrinterCounterSetting("10.1.0.7", "9004", "M1").oid_total);

            // The update reaches the database only: the next Get still answers from the cache,
            // RefreshCounterSetting rereads the row, and the Get after it shows that the cached
            // entry was replaced.
            TestDatabase.Execute("UPDATE sys_counter_setting SET oid_total = '1.2.3.8' WHERE cid = 's9004'");

            Assert.Equal("1.2.3.7", CounterSettingHelper.GetPrinterCounterSetting("10.1.0.7", "9004", "M1").oid_total);
            Assert.Equal("1.2.3.8", CounterSettingHelper.RefreshCounterSetting("10.1.0.7", "9004", "M1").oid_total);
            Assert.Equal("1.2.3.8", CounterSettingHelper.GetPrinterCounterSetting("10.1.0.7", "9004", "M1").oid_total);
        }
    }
}
