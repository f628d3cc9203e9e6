/*
 * Drives LicenseHelper.CheckLicense through its trial, expired-trial, printer-limit and
 * licence-error results, and checks how License stores values in the registry. The shared state is
 * the install date in registry value "I1", read by GetInstallTime and written by SetInstallTime or
 * SetLicenseRegistryKeyValue, together with the license and printer tables. The license table is
 * emptied before every test, and tests that add printers remove them in finally, because monitored
 * printer rows count against the limit.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using PritaVel.Entity;
using PritaVel.Helper;
using PritaVel.Helper.CryptTool;
using Xunit;

namespace PritaVel.Tests
{
    /// <summary>
    /// LicenseHelper through Mono's registry, the WMI stand-in and the test database. Each test puts
    /// back the install date it found.
    /// </summary>
    public class LicenseHelperTests : IDisposable
    {
        /// <summary>
        /// The install date found before the test; Dispose writes it back, or today when there was
        /// none.
        /// </summary>
        private readonly string _installTime;

        public LicenseHelperTests()
        {
            // xUnit creates a new instance for every test, so this runs before each one and no
            // licence row from another test applies.
            TestDatabase.Execute("DELETE FROM license");
            _installTime = LicenseHelper.GetInstallTime();
        }

        public void Dispose()
        {
            License.SetLicenseRegistryKeyValue("I1", _installTime ?? DateTime.Now.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// Drops the customer output, which none of these checks read.
        /// </summary>
        private static LicenseHelper.EnumLicense CheckLicense(out string printerCount, out string printerCountDb, out string expirationDate, out string installDate)
        {
            string customer;
            return LicenseHelper.CheckLicense(out customer, out printerCount, out printerCountDb, out expirationDate, out installDate);
        }

        private static void SetInstallDate(int daysAgo)
        {
            License.SetLicenseRegistryKeyValue("I1", DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void CheckLicense_FreshInstallWithoutLicenceIsATwentyDayTrial()
        {
            // Records today as the install date, which leaves the full 20 days of trial.
            LicenseHelper.SetInstallTime();

            string printerCount, printerCountDb, expirationDate, installDate;
            Assert.Equal(LicenseHelper.EnumLicense.Trial, CheckLicense(out printerCount, out printerCountDb, out expirationDate, out installDate));

            // A trial allows 5 printers, and none are monitored yet.
            Assert.Equal("5", printerCount);
            Assert.Equal("0", printerCountDb);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), installDate);
            Assert.Equal(DateTime.Today.AddDays(20).ToString("yyyy-MM-dd"), expirationDate);
            // The machine code is the CPU ID, "|", the disk ID and ":", followed by the encrypted
            // install date; at least one of the two IDs must be non-empty.
            var hardware = string.Format("{0}|{1}:", HardwareInfoHelper.GetCpuID(), HardwareInfoHelper.GetHardDiskID());
            Assert.NotEqual("|:", hardware);
            var machineCode = LicenseHelper.GetMachineCode();
            Assert.StartsWith(hardware, machineCode);
            Assert.Equal(installDate, Crypt.Decrypt(machineCode.Substring(hardware.Length)));
        }

        [Fact]
        public void CheckLicense_TrialEndsAfterTwentyDays()
        {
            string printerCount, printerCountDb, expirationDate, installDate;
            // Day 20 is still a trial and day 21 is past it; the expiration date reported then is
            // install date plus 20 days, which is yesterday.
            SetInstallDate(20);
            Assert.Equal(LicenseHelper.EnumLicense.Trial, CheckLicense(out printerCount, out printerCountDb, out expirationDate, out installDate));

            SetInstallDate(21);
            Assert.Equal(LicenseHelper.EnumLicense.TrialExpire, CheckLicense(out printerCount, out printerCountDb, out expirationDate, out installDate));
            Assert.Equal(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), expirationDate);
        }

        [Fact]
        public void CheckLicense_TrialAllowsFiveMonitoredPrinters()
        {
            LicenseHelper.SetInstallTime();
            string printerCount, printerCountDb, expirationDate, installDate;
            try
            {
                // Five monitored printers reach the limit and the unmonitored one is not counted;
                // a sixth monitored printer gives PrinterExceed, with printerCountDb "6" and
                // printerCount left "".
                for (var i = 1; i <= 5; i++)
                {
                    TestDatabase.Execute("INSERT INTO printer (ip, is_monitor) VALUES (@p0, 1)", "10.2.0." + i);
                }
                TestDatabase.Execute("INSERT INTO printer (ip, is_monitor) VALUES ('10.2.0.9', 0)");
                Assert.Equal(LicenseHelper.EnumLicense.Trial, CheckLicense(out printerCount, out printerCountDb, out expirationDate, out installDate));

                TestDatabase.Execute("INSERT INTO printer (ip, is_monitor) VALUES ('10.2.0.6', 1)");
                Assert.Equal(LicenseHelper.EnumLicense.PrinterExceed, CheckLicense(out printerCount, out printerCountDb, out expirationDate, out installDate));
                Assert.Equal("6", printerCountDb);
                Assert.Equal("", printerCount);
            }
            finally
            {
                TestDatabase.Execute("DELETE FROM printer WHERE ip LIKE '10.2.0.%'");
            }
        }

        [Fact]
        public void CheckLicense_LicenceNotMadeWithTheProductKeyIsAnError()
        {
            // With no licence stored, the allowed printer count is the trial's 5.
            Assert.Equal(5, LicenseHelper.GetLicensePrinterCount());

            // The body is this machine's code, a customer, a printer count and an end date; the
            // MD5 of the body in lower-case hex is added and the whole is encrypted with the test
            // key's private half.
            var body = string.Format("M={0};C=Customer;P=10;E=2099-12-31", LicenseHelper.GetMachineCode());
            string licence, publicKey;
            using (var rsa = TestKeys.Rsa())
            using (var md5 = MD5.Create())
            {
                var digest = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(body)).Select(b => b.ToString("x2")));
                licence = RSAHelper.EncryptStringToBase64StringWithPrivateKey(body + ";MD5=" + digest, rsa);
                var parameters = rsa.ExportParameters(false);
                publicKey = RSAHelper.ComponentKey(parameters.Exponent, parameters.Modulus);
            }
            // The licence itself is well made: its own key's public half accepts it.
            var ownKey = new License { LicenseCode = licence, LicensePublicKey = publicKey };
            Assert.True(ownKey.CheckLicenseValidate());
            Assert.Equal("10", ownKey.PrinterCount);
            Assert.Equal("Customer", ownKey.Customer);

            TestDatabase.Execute("INSERT INTO license (license_code) VALUES (@p0)", licence);
            string printerCount, printerCountDb, expirationDate, installDate;
            // Stored in the database, the same licence makes CheckLicense return LicenseError even
            // though ownKey accepted it, and the allowed printer count then drops to 0.
            Assert.Equal(LicenseHelper.EnumLicense.LicenseError, CheckLicense(out printerCount, out printerCountDb, out expirationDate, out installDate));
            Assert.Equal(0, LicenseHelper.GetLicensePrinterCount());
        }

        [Fact]
        public void CheckLicenseValidate_EmptyKeyIsAnErrorWithTheInstallDatesFilled()
        {
            SetInstallDate(3);

            string customer, printerCount, printerCountDb, expirationDate, installDate;
            // An empty key gives LicenseError but still fills both dates from the install date:
            // installed 3 days ago, so the trial runs to 17 days from today, install date plus 20.
            var result = LicenseHelper.CheckLicenseValidate("", out customer, out printerCount, out printerCountDb, out expirationDate, out installDate);

            Assert.Equal(LicenseHelper.EnumLicense.LicenseError, result);
            Assert.Equal(DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"), installDate);
            Assert.Equal(DateTime.Today.AddDays(17).ToString("yyyy-MM-dd"), expirationDate);
        }

        [Fact]
        public void LicenseRegistryValue_IsStoredEncryptedUnderAHashedName()
        {
            // Reading through License gives the plain date back, yet neither "I1" nor the plain
            // date appears among the names and values of the registry key; one stored value must
            // decrypt with Crypt.Decrypt to the date.
            License.SetLicenseRegistryKeyValue("I1", "2020-02-02");

            Assert.Equal("2020-02-02", License.GetLicenseRegistryKeyValue("I1"));
            using (var key = Registry.ClassesRoot.OpenSubKey(@"SOFTWARE\VelmeLia\PrintCounter\Licensing"))
            {
                var names = key.GetValueNames();
                Assert.DoesNotContain("I1", names);
                var stored = names.Select(name => (string)key.GetValue(name)).ToList();
                Assert.DoesNotContain("2020-02-02", stored);
                Assert.Contains("2020-02-02", stored.Select(value => Crypt.Decrypt(value)));
            }
        }
    }
}
