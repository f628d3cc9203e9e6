/*
 * A key-value setting row grouped by Category. String constants name the known categories and the
 * keys within them: scan and refresh options, report schedule, customer contact data and a
 * settings version.
 */
using System;

namespace PritaVel.Entity
{
    public class Settings
    {
        /// <summary>
        /// Each constant's value equals its own name, so a stored Category or Var_key can be
        /// compared directly with these constants.
        /// </summary>
        public const String CategoryScan = "CategoryScan";
        public const String AutoRefreshPrinterData = "AutoRefreshPrinterData";

        public const String AutoRefreshPrinterDataInterval = "AutoRefreshPrinterDataInterval";
        public const String AutoScanPrintersInterval = "AutoScanPrintersInterval";

        public const String CategoryReport = "CategoryReport";
        public const String ReportDateTime = "ReportDateTime";
        public const String ReportDays = "ReportDays";

        public const String CategoryCustomerData = "CategoryCustomerData";
        public const String CustomerName = "CustomerName";
        public const String CustomerAddress = "CustomerAddress";
        public const String CustomerWebSite = "CustomerWebSite";
        public const String CustomerContact = "CustomerContact";
        public const String CustomerPhone = "CustomerPhone";
        public const String CustomerMail = "CustomerMail";

        public const String CategorySysSettingVersion = "CategorySysSettingVersion";
        public const String SysSettingVersion = "SysSettingVersion";

        public String Category { get; set; }
        public String Var_key { get; set; }
        /// <summary>
        /// Every setting value is a string, so intervals, days and times must be parsed by whoever
        /// reads them.
        /// </summary>
        public String Var_value { get; set; }
        public String Description { get; set; }
    }
}
