/*
 * Queries the SNMP agents at the Colour, Mono, Label and Silent addresses through
 * PrinterSnmpHelper and pins what comes back: status and alerts, identity, counters, supplies,
 * firmware dates, discovery, and raw gets and walks. Identity and counter reads follow the counter
 * setting held for each printer, so a changed sys_counter_setting row shows only after
 * RefreshPrintersCounterSetting. Silent has no agent and covers the paths where nothing answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PritaVel.Entity;
using PritaVel.Helper;
using SnmpSharpNet;
using Xunit;

namespace PritaVel.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so the temporary change to setting 367
    /// cannot reach another test that is running at the same time.
    /// </summary>
    [Collection("printers")]
    public class PrinterSnmpHelperTests
    {
        private const string Colour = PrinterStandIns.Colour;
        private const string Mono = PrinterStandIns.Mono;

        [Fact]
        public void GetPrinterStatus_ReadsStatusTextsAndLabelledAlerts()
        {
            List<Alerts> alerts;
            var status = PrinterSnmpHelper.GetPrinterStatus(Colour, out alerts);

            // DeviceStatus is a number as text: 2 for Colour, 3 for Mono, and -1 where nothing
            // answers. The other keys are the full OIDs of the console display lines.
            Assert.Equal("2", status["DeviceStatus"]);
            Assert.Equal("Ready", status["1.3.6.1.2.1.43.16.5.1.2.1.1"]);
            Assert.Equal("Energy Saver Mode", status["1.3.6.1.2.1.43.16.5.1.2.1.2"]);
            Assert.Equal(2, alerts.Count);
            // Each alert is found by the index suffix of its table row and carries its labelled
            // fields, description text and time.
            var toner = alerts.Single(a => a.Oid == ".1.1");
            Assert.Equal("warning (4)", toner.AlertSeverityLevelString);
            Assert.Equal("trained (4)", toner.AlertTrainingLevelString);
            Assert.Equal("markerSupplies (11)", toner.AlertGroupString);
            Assert.Equal("markerTonerAlmostEmpty (1104)", toner.AlertCodeString);
            Assert.Equal("Yellow toner almost empty", toner.AlertDescription);
            Assert.Equal(123450, toner.AlertTime);
            var tray = alerts.Single(a => a.Oid == ".1.2");
            Assert.Equal("critical (3)", tray.AlertSeverityLevelString);
            Assert.Equal("inputMediaSupplyEmpty (808)", tray.AlertCodeString);

            Assert.Equal("3", PrinterSnmpHelper.GetPrinterStatus(Mono, out alerts)["DeviceStatus"]);
            Assert.Equal("jam (8)", alerts.Single().AlertCodeString);
        }

        [Fact]
        public void GetPrinterStatus_AddressWithNoAgentIsUnreachable()
        {
            List<Alerts> alerts;
            var status = PrinterSnmpHelper.GetPrinterStatus(PrinterStandIns.Silent, out alerts);

            // No answer gives DeviceStatus "-1" and an empty alert list rather than null.
            Assert.Equal("-1", status["DeviceStatus"]);
            Assert.Empty(alerts);
        }

        [Fact]
        public void Identity_IsReadThroughTheCounterSetting()
        {
            // Mono's serial comes back as plain text although its raw value, read further down, is
            // a hex OctetString that starts with the bytes 01 15.
            Assert.Equal("C300SN0001", PrinterSnmpHelper.GetPrinterSn(Colour));
            Assert.Equal("MN400SN77", PrinterSnmpHelper.GetPrinterSn(Mono));
            Assert.Equal("002673A1B2C3", PrinterSnmpHelper.GetPrinterMac(Colour));
            Assert.Equal("Colour MFP C300", PrinterSnmpHelper.GetPrinterModel(Colour));
            Assert.Equal("Mono Laser M400", PrinterSnmpHelper.GetPrinterDefaultModel(Mono));
            Assert.Equal("colour-printer", PrinterSnmpHelper.GetPrinterName(Colour));
            Assert.Equal("Mono Works", PrinterSnmpHelper.GetPrinterManufacturer(Mono));
            Assert.Equal("4", PrinterSnmpHelper.GetPrinterOutput(Colour));
            Assert.Equal(367, PrinterSnmpHelper.GetEnterpriseNumber(Colour));
            Assert.Equal(11, PrinterSnmpHelper.GetPrinterDefaultEnterpriseNumber(Mono));
        }

        [Fact]
        public void Counters_TotalsComeFromTheirOidOrTheSumOfCopyAndPrint()
        {
            // Setting 367 has no oid_total (the refresh test restores it to NULL), yet a total of
            // 123456 is still read.
            Assert.Equal("123456", PrinterSnmpHelper.GetPrinterTotal(Colour));

            string copy, print;
            // The enterprise-367 setting has no b/w total OID, so copy and print are added up.
            Assert.Equal("4600", PrinterSnmpHelper.GetPrinterTotalBw(Colour, out copy, out print));
            Assert.Equal("1200", copy);
            Assert.Equal("3400", print);
            // The colour total is copy plus print as well: 500 + 700 = 1250.
            Assert.Equal("1250", PrinterSnmpHelper.GetPrinterTotalColor(Colour, out copy, out print));
            Assert.Equal("500", copy);
            Assert.Equal("700", print);
        }

        [Fact]
        public void GetPrinterConsumables_GivesPercentagesAndSpecialLevels()
        {
            string cyan, magenta, yellow, black;
            PrinterSnmpHelper.GetPrinterConsumables(Colour, out cyan, out magenta, out yellow, out black);
            // The levels walked below are 80, 90, -3 and 10 for black, cyan, magenta and yellow:
            // -3 comes out as "some", and cyan's 90 comes out as 45, so a level is not always
            // passed through unchanged.
            Assert.Equal(new[] { "80", "45", "some", "10" }, new[] { black, cyan, magenta, yellow });

            PrinterSnmpHelper.GetPrinterConsumables(Mono, out cyan, out magenta, out yellow, out black);
            // Mono reports black only, and the colours it lacks come back as "0".
            Assert.Equal(new[] { "25", "0", "0", "0" }, new[] { black, cyan, magenta, yellow });
        }

        [Fact]
        public void GetFirmwareDate_ReadsCidateFwverAndPlainTextDate()
        {
            // Each printer gives its firmware date in a different form, and all three parse to a
            // date.
            var colour = PrinterSnmpHelper.GetFirmwareDate(Colour);
            Assert.Equal(new DateTime(2016, 3, 15), colour);
            Assert.Equal(new DateTime(2015, 6, 30), PrinterSnmpHelper.GetFirmwareDate(Mono));
            Assert.Equal(new DateTime(2014, 1, 2), PrinterSnmpHelper.GetFirmwareDate(PrinterStandIns.Label));

            // The age is days since the date divided by 365.2422; the ±0.01 band absorbs the time
            // between the two reads of Now.
            var expected = (DateTime.Now - colour.Value).TotalDays / 365.2422;
            Assert.InRange((double)PrinterSnmpHelper.GetPrinterAge(colour), expected - 0.01, expected + 0.01);
            Assert.Null(PrinterSnmpHelper.GetPrinterAge(null));
        }

        [Fact]
        public void Discovery_KeepsOnlyAddressesWithAPrinterMib()
        {
            // Silent sits between the two printers and is dropped, while the others keep their
            // order.
            var addresses = new[] { Colour, PrinterStandIns.Silent, Mono }.Select(IPAddress.Parse).ToList();

            var found = PrinterSnmpHelper.SnmpScanAddresses(addresses);

            Assert.Equal(new[] { Colour, Mono }, found.Select(a => a.ToString()));
            Assert.True(PrinterSnmpHelper.IsStandardPrinter(IPAddress.Parse(Mono)));
            Assert.False(PrinterSnmpHelper.IsStandardPrinter(PrinterStandIns.Silent));
            Assert.True(PrinterSnmpHelper.PingPrinter(Colour));
        }

        [Fact]
        public void RawReads_GetAndWalk()
        {
            // A multi-OID get returns a dictionary keyed by OID without a leading dot; an OID the
            // agent lacks gives null.
            var values = PrinterSnmpHelper.GetOidValue(Colour, new[] { "1.3.6.1.2.1.1.5.0", "1.3.6.1.2.1.25.3.2.1.5.1" });
            Assert.Equal("colour-printer", values["1.3.6.1.2.1.1.5.0"]);
            Assert.Equal("2", values["1.3.6.1.2.1.25.3.2.1.5.1"]);
            Assert.Equal("1.3.6.1.4.1.367.1.1", PrinterSnmpHelper.GetOidValue(Colour, "1.3.6.1.2.1.1.2.0"));
            Assert.Null(PrinterSnmpHelper.GetOidValue(Colour, "1.3.6.1.2.1.43.99.0"));

            // A walk returns a dictionary whose Values follow the rows in the agent's order.
            var supplies = PrinterSnmpHelper.GetWalkValueByVer2(Colour, "1.3.6.1.2.1.43.11.1.1.9.1");
            Assert.Equal(new[] { "80", "90", "-3", "10" }, supplies.Values);
            var colorants = PrinterSnmpHelper.GetSubTreeByVer1(Colour, "1.3.6.1.2.1.43.12.1.1.4.1");
            Assert.Equal(new[] { "black", "cyan", "magenta", "yellow" }, colorants.Values);
            // GetWalkByVer1 keeps the raw SnmpSharpNet types, here TimeTicks for the alert times.
            var alertTimes = PrinterSnmpHelper.GetWalkByVer1(Mono, "1.3.6.1.2.1.43.18.1.1.9");
            Assert.Equal(42000, ((TimeTicks)alertTimes["1.3.6.1.2.1.43.18.1.1.9.1.1"]).Milliseconds);

            // With an OID array the raw AsnType values are returned; the serial holds
            // non-printable bytes, so its OctetString is flagged as hex and prints as hex bytes.
            var raw = PrinterSnmpHelper.GetOidValue2BySimpleSnmp(Mono, new[] { "1.3.6.1.2.1.43.5.1.1.17.1" });
            var serial = (OctetString)raw["1.3.6.1.2.1.43.5.1.1.17.1"];
            Assert.True(serial.IsHex);
            Assert.Equal("01 15 4D 4E 34 30 30 53 4E 37 37", serial.ToString());
            // The single-OID overload gives text when a version is passed, and "" when that read
            // gets no answer; without a version it returns the raw value, or null when nothing
            // answers.
            Assert.Equal("Mono Laser M400", PrinterSnmpHelper.GetOidValue2BySimpleSnmp(Mono, "1.3.6.1.2.1.1.1.0", SnmpVersion.Ver2));
            Assert.Equal("", PrinterSnmpHelper.GetOidValue2BySimpleSnmp(PrinterStandIns.Silent, "1.3.6.1.2.1.1.1.0", SnmpVersion.Ver1));
            var lifeCount = (AsnType)PrinterSnmpHelper.GetOidValue2BySimpleSnmp(Mono, "1.3.6.1.2.1.43.10.2.1.4.1.1");
            Assert.Equal("54321", lifeCount.ToString());
            Assert.Null(PrinterSnmpHelper.GetOidValue2BySimpleSnmp(PrinterStandIns.Silent, "1.3.6.1.2.1.1.1.0"));
        }

        [Fact]
        public void RefreshPrintersCounterSetting_PicksUpAChangedSetting()
        {
            const string update = "UPDATE sys_counter_setting SET oid_total = @p0 WHERE cid = '367'";
            const string restore = "UPDATE sys_counter_setting SET oid_total = NULL WHERE cid = '367'";
            Assert.Equal("123456", PrinterSnmpHelper.GetPrinterTotal(Colour));
            try
            {
                TestDatabase.Execute(update, "1.3.6.1.4.1.367.3.2.1.2.19.5.1.9.5");
                // While the new OID is only in the database, the cached setting still gives
                // 123456; after RefreshPrintersCounterSetting the total is read from that OID and
                // gives 1250.
                Assert.Equal("123456", PrinterSnmpHelper.GetPrinterTotal(Colour));

                PrinterSnmpHelper.RefreshPrintersCounterSetting(Colour);
                Assert.Equal("1250", PrinterSnmpHelper.GetPrinterTotal(Colour));
            }
            finally
            {
                // Restores the NULL column and refreshes again, so later tests in the collection
                // see the original setting and not the cached change.
                TestDatabase.Execute(restore);
                PrinterSnmpHelper.RefreshPrintersCounterSetting(Colour);
            }
        }
    }
}
