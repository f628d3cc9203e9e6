/*
 * Flat record for one printer. It holds status, identity, network and model details, page
 * counters, black, cyan, magenta and yellow levels, flags and dates, all as strings, plus that
 * printer's alerts.
 */
using System.Collections.Generic;

namespace PritaVel.Entity
{
    public class PrinterAccounting
    {
        public string Status { get; set; }
        public string AlertDescription { get; set; }
        public string PrinterName { get; set; }
        public string PrinterIp { get; set; }
        public string PrinterSn { get; set; }
        public string EnterpriseNumber { get; set; }
        public string IsNetworkPrinter { get; set; }
        public string PrintMac { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Output { get; set; }
        public string Age { get; set; }
        /// <summary>
        /// Counters are strings, so any sum or comparison has to parse them first and deal with
        /// null or empty values.
        /// </summary>
        public string Total { get; set; }
        public string TotalBw { get; set; }
        public string TotalBwC { get; set; }
        public string TotalBwP { get; set; }
        public string TotalColor { get; set; }
        public string TotalColorC { get; set; }
        public string TotalColorP { get; set; }
        public string Black { get; set; }
        public string Cyan { get; set; }
        public string Magenta { get; set; }
        public string Yellow { get; set; }
        public string LastUpdate { get; set; }
        public string PrinterLocation { get; set; }
        /// <summary>
        /// IsNetworkPrinter, IsMonitor and IsReport are strings, not bool, so their true and false
        /// spelling depends on whoever fills them.
        /// </summary>
        public string IsMonitor { get; set; }
        public string IsReport { get; set; }
        public string CounterSettingId { get; set; }
        public string Pid { get; set; }
        public string ReportDate { get; set; }
        public string CreateDate { get; set; }

        /// <summary>
        /// Stays null until assigned; this class never creates the list.
        /// </summary>
        public List<Entity.Alerts> AlertsList { get; set; }

    }
}
