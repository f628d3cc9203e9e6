/*
 * Checks PrinterSnmpHelper's helpers that need no printer: turning SNMP values into text,
 * labelling alert fields, and reading the enterprise number and MIB support from OIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PritaVel.Entity;
using PritaVel.Helper;
using Xunit;

namespace PritaVel.Tests
{
    public class DeviceTextTests
    {
        [Fact]
        public void StringFromBytes_DropsTheMarkerAndNonPrintableBytes()
        {
            // Going by the results, the two leading bytes, the CR LF, the nul and 0x7F are dropped
            // while the last byte is kept, which gives "TAG 42A"; with the second argument true
            // the text stops at "TAG 42".
            var tag = new byte[] { 0x01, 0x15 }.Concat(Encoding.ASCII.GetBytes("TAG 42\r\n")).Concat(new byte[] { 0, 0x7F, 0x41 }).ToArray();

            Assert.Equal("TAG 42A", PrinterSnmpHelper.StringFromBytes(tag));
            Assert.Equal("TAG 42", PrinterSnmpHelper.StringFromBytes(tag, true));
            // Text after a different two-byte lead is read as UTF-8.
            Assert.Equal("打印机", PrinterSnmpHelper.StringFromBytes(new byte[] { 0xFD, 0xE8 }.Concat(Encoding.UTF8.GetBytes("打印机")).ToArray()));
            // Values that are not bytes: a string passes through, an int becomes its decimal, a
            // DateTime its yyyy-MM-ddTHH:mm:ss form, and a long gives null.
            Assert.Equal("text", PrinterSnmpHelper.StringFromBytes("text"));
            Assert.Equal("42", PrinterSnmpHelper.StringFromBytes(42));
            Assert.Equal("2016-03-15T08:30:00", PrinterSnmpHelper.StringFromBytes(new DateTime(2016, 3, 15, 8, 30, 0)));
            Assert.Null(PrinterSnmpHelper.StringFromBytes(42L));
        }

        [Fact]
        public void ExplainAlerts_LabelsKnownValuesAndShowsOthersAsNumbers()
        {
            var alert = new Alerts { AlertSeverityLevel = 4, AlertTrainingLevel = 5, AlertGroup = 16, AlertCode = 1507 };
            var unknown = new Alerts { AlertSeverityLevel = 2, AlertTrainingLevel = 7, AlertGroup = 2, AlertCode = 9 };

            // ExplainAlerts sets the String properties on the objects it is given; a value without
            // a label is written as its bare number, without brackets.
            PrinterSnmpHelper.ExplainAlerts(new List<Alerts> { alert, unknown });

            Assert.Equal("warning (4)", alert.AlertSeverityLevelString);
            Assert.Equal("fieldService (5)", alert.AlertTrainingLevelString);
            Assert.Equal("consoleDisplayBuffer (16)", alert.AlertGroupString);
            Assert.Equal("interpreterResourceUnavailable (1507)", alert.AlertCodeString);
            Assert.Equal(new[] { "2", "7", "2", "9" }, new[] { unknown.AlertSeverityLevelString, unknown.AlertTrainingLevelString, unknown.AlertGroupString, unknown.AlertCodeString });
        }

        [Fact]
        public void OidRules_EnterpriseNumberAndSupportedMibs()
        {
            // A number is read only for the sysObjectID OID 1.3.6.1.2.1.1.2.0, and only when the
            // value has an arc after 1.3.6.1.4.1; otherwise the result is 0.
            Assert.Equal(367, PrinterSnmpHelper.GetEnterpriseNumber("1.3.6.1.2.1.1.2.0", "1.3.6.1.4.1.367.1.1"));
            Assert.Equal(0, PrinterSnmpHelper.GetEnterpriseNumber("1.3.6.1.2.1.1.1.0", "1.3.6.1.4.1.367.1.1"));
            Assert.Equal(0, PrinterSnmpHelper.GetEnterpriseNumber("1.3.6.1.2.1.1.2.0", "1.3.6.1.4"));

            // The prefix match works on whole arcs, so 43 passes and 430 fails; a null OID gives
            // false.
            Assert.True(PrinterSnmpHelper.SupportsStandardPrinter("1.3.6.1.2.1.43.5.1.1.17.1"));
            Assert.False(PrinterSnmpHelper.SupportsStandardPrinter("1.3.6.1.2.1.430.1"));
            Assert.True(PrinterSnmpHelper.SupportsHrPrinterTable("1.3.6.1.2.1.25.3.5.1.1.1"));
            Assert.False(PrinterSnmpHelper.SupportsHrPrinterTable(null));
        }
    }
}
