/*
 * Command-line tool that checks the licence, then dumps what the library reads from each printer.
 * The first argument is a SQLite file that DbHelper is pointed at. Only an Ok or Trial licence
 * result lets the remaining arguments be queried through PrinterSnmpHelper. The exit code is 1 for
 * too few arguments, 2 for a refused licence and 0 otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PritaVel.Entity;
using PritaVel.Helper;

namespace PritaVel.Example
{
    /// <summary>
    /// Checks the licence, then prints what the library collects from each printer.
    /// Usage: mono PritaVel.Example.exe DATABASE IP [IP ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: PritaVel.Example.exe DATABASE IP [IP ...]");
                return 1;
            }

            // This must be set before CheckLicense and the printer queries, so that any DbHelper
            // query they make opens this file rather than PritaVel.db in the current directory.
            DbHelper.ConnectionString = "Data Source=" + args[0];

            string customer, printerCount, printerCountDb, expirationDate, installDate;
            var license = LicenseHelper.CheckLicense(out customer, out printerCount, out printerCountDb, out expirationDate, out installDate);
            Console.WriteLine("License: {0}, printers {1}, expires {2}", license, printerCount, expirationDate);
            if (license != LicenseHelper.EnumLicense.Ok && license != LicenseHelper.EnumLicense.Trial)
            {
                return 2;
            }

            // The loop starts at 1 because args[0] is the database path, and printers are queried
            // one after another in argument order.
            for (var i = 1; i < args.Length; i++)
            {
                PrintPrinter(args[i]);
            }
            return 0;
        }

        private static void PrintPrinter(string ip)
        {
            Console.WriteLine("== {0}", ip);
            List<Alerts> alerts;
            // status is read as DictionaryEntry pairs, so it is a non-generic dictionary; its
            // entries and the alerts are printed before any reachability check.
            var status = PrinterSnmpHelper.GetPrinterStatus(ip, out alerts);
            foreach (DictionaryEntry entry in status)
            {
                Console.WriteLine("  {0}: {1}", entry.Key, entry.Value);
            }
            foreach (var alert in alerts)
            {
                Console.WriteLine("  alert: {0}, {1}, {2}, {3}", alert.AlertSeverityLevelString, alert.AlertGroupString, alert.AlertCodeString, alert.AlertDescription);
            }
            // When DeviceStatus reads "-1", nothing beyond the status and alerts above is printed.
            // The cast needs the stored value to be a string or null, otherwise it throws.
            if ((string)status["DeviceStatus"] == "-1")
            {
                return;
            }

            Console.WriteLine("  serial: {0}", PrinterSnmpHelper.GetPrinterSn(ip));
            Console.WriteLine("  model: {0}", PrinterSnmpHelper.GetPrinterModel(ip));
            Console.WriteLine("  manufacturer: {0}", PrinterSnmpHelper.GetPrinterManufacturer(ip));
            Console.WriteLine("  name: {0}", PrinterSnmpHelper.GetPrinterName(ip));
            Console.WriteLine("  MAC: {0}", PrinterSnmpHelper.GetPrinterMac(ip));
            Console.WriteLine("  total: {0}", PrinterSnmpHelper.GetPrinterTotal(ip));

            string copy, print;
            // copy and print are reused for both calls; each call's out values are printed before
            // the next call overwrites them.
            var totalBw = PrinterSnmpHelper.GetPrinterTotalBw(ip, out copy, out print);
            Console.WriteLine("  b/w: {0} (copy {1}, print {2})", totalBw, copy, print);
            var totalColor = PrinterSnmpHelper.GetPrinterTotalColor(ip, out copy, out print);
            Console.WriteLine("  colour: {0} (copy {1}, print {2})", totalColor, copy, print);

            string cyan, magenta, yellow, black;
            PrinterSnmpHelper.GetPrinterConsumables(ip, out cyan, out magenta, out yellow, out black);
            Console.WriteLine("  toner %: black {0}, cyan {1}, magenta {2}, yellow {3}", black, cyan, magenta, yellow);

            // The date is read once and passed to GetPrinterAge, so the printed age matches the
            // printed date; the format {1:0.0} keeps one decimal, so 3.46 prints as 3.5.
            var firmwareDate = PrinterSnmpHelper.GetFirmwareDate(ip);
            Console.WriteLine("  firmware: {0:yyyy-MM-dd}, age {1:0.0} years", firmwareDate, PrinterSnmpHelper.GetPrinterAge(firmwareDate));
        }
    }
}
