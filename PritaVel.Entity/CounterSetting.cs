/*
 * Holds, for one printer model and enterprise number, the oid_ strings used to read that printer's
 * identity, status, consumables and page counters. A record is identified by cid and carries
 * optional creation and update timestamps.
 */
using System;

namespace PritaVel.Entity
{
    public class CounterSetting
    {
        public string cid { get; set; }
        public string enterprise_number { get; set; }
        public string model { get; set; }
        public string oid_sn { get; set; }
        public string oid_manufacturer { get; set; }
        public string oid_mac { get; set; }
        public string oid_model { get; set; }
        public string oid_output { get; set; }
        public string oid_name { get; set; }
        public string oid_firmware_date { get; set; }
        public string oid_status { get; set; }
        /// <summary>
        /// The three consumable _root entries are kept apart from the single-value oid_ strings
        /// such as oid_status, so they are read differently from those scalar entries.
        /// </summary>
        public string oid_status_description_root { get; set; }
        public string oid_consumable_supply_root { get; set; }
        public string oid_consumable_maxcapcity_root { get; set; }
        public string oid_consumable_level_root { get; set; }
        /// <summary>
        /// Counters come in black-and-white and color sets covering total, copy, print, fax, large
        /// and small, plus combined duplex, scan, fax, print, copy and A3 totals; any entry left
        /// unset stays null.
        /// </summary>
        public string oid_total { get; set; }
        public string oid_total_bw { get; set; }
        public string oid_copy_bw { get; set; }
        public string oid_print_bw { get; set; }
        public string oid_fax_bw { get; set; }
        public string oid_large_bw { get; set; }
        public string oid_small_bw { get; set; }
        public string oid_total_color { get; set; }
        public string oid_copy_color { get; set; }
        public string oid_print_color { get; set; }
        public string oid_fax_color { get; set; }
        public string oid_large_color { get; set; }
        public string oid_small_color { get; set; }
        public string oid_total_duplex { get; set; }
        public string oid_total_scan { get; set; }
        public string oid_total_fax { get; set; }
        public string oid_total_print { get; set; }
        public string oid_total_copy { get; set; }
        public string oid_total_a3 { get; set; }
        public string oid_a3_bw { get; set; }
        public string oid_a3_color { get; set; }
        /// <summary>
        /// Nullable, so a record that was never saved or updated can hold null instead of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? created_date { get; set; }
        public DateTime? updated_date { get; set; }
    }
}
