/*
 * Decides whether the program may run under a trial or a signed license key, and reports customer,
 * printer allowance, monitored printer count and dates through out parameters. The install date
 * under I1 and a machine code under M1 are kept through the License registry helpers; the machine
 * code joins CPU and disk IDs with the encrypted install date, so I1 must exist before M1 is
 * built. With no stored license the 20-day, 5-printer trial rules apply; otherwise the key is
 * verified against PublicKeyLicense and then checked for machine, printer count and expiry, with
 * the first failing check choosing the result.
 */
using System;
using System.Linq;

namespace PritaVel.Helper
{
    using Entity;

    public class LicenseHelper
    {
        /// <summary>
        /// Public key assigned to every License object here before CheckLicenseValidate runs, so
        /// every key this class accepts must verify against it.
        /// </summary>
        private static readonly string PublicKeyLicense = "AwEAAdxi4I3WdsaY8zam3z7PPGKVuvJq6zlxsazlSHz4gph+gsjUOYv4FqDY86qtVuvW8Qu7u0TZHpdsORwWgbuKeICXND1k4Nd6FsutRGIYxAX/lkHy5pYtqyp6Y/xh5wDNGf2xw2VTgEfWV870Plg6TS8sJHq0pAgjZrlypAMZHq/p";

        public enum EnumLicense
        {
            /// <summary>
            /// Ok is 0 and the later members follow in order as 1 to 6; callers that store or
            /// compare the numeric values depend on this order.
            /// </summary>
            Ok = 0,
            Expire,
            TrialExpire,
            Trial,
            LicenseError,
            PrinterExceed,
            MachineCodeError
        }

        #region Install Time

        /// <summary>
        /// Overwrites I1 with today's date as yyyy-MM-dd, which restarts the trial window, so
        /// callers only do this when I1 is empty or unparseable.
        /// </summary>
        public static void SetInstallTime()
        {
            License.SetLicenseRegistryKeyValue("I1", DateTime.Now.ToString("yyyy-MM-dd"));
        }

        public static string GetInstallTime()
        {
            return License.GetLicenseRegistryKeyValue("I1");
        }

        #endregion

        #region Machine Code

        /// <summary>
        /// 硬盘ID + CPU ID
        /// </summary>
        public static void SetMachineCode()
        {
            // The stored code is "cpuId|diskId:encryptedInstallDate", the same layout CheckLicense
            // rebuilds and compares with the license's MachineCode.
            var cpuId = HardwareInfoHelper.GetCpuID();
            var hdId = HardwareInfoHelper.GetHardDiskID();
            var vDatetime = GetInstallTime();
            // Creating I1 first keeps the machine code from being built from an empty install
            // date.
            if (string.IsNullOrEmpty(vDatetime))
            {
                SetInstallTime();
                vDatetime = GetInstallTime();

            }

            vDatetime = CryptTool.Crypt.Encrypt(vDatetime);

            License.SetLicenseRegistryKeyValue("M1", String.Format("{0}|{1}:{2}", cpuId, hdId, vDatetime));
        }

        public static string GetMachineCode()
        {
            // M1 is rebuilt from current hardware on every read, so the returned value follows the
            // present CPU, disk and install date.
            SetMachineCode();

            return License.GetLicenseRegistryKeyValue("M1");
        }

        /// <summary>
        /// Checks only that the stored key verifies; unlike CheckLicense it ignores machine code
        /// and expiry.
        /// </summary>
        public static int GetLicensePrinterCount()
        {
            //Get License from Database
            string vLicense = DbHelper.GetLicense();
            if (string.IsNullOrEmpty(vLicense))
            {
                // No stored key means trial mode, which allows 5 printers, the same limit
                // CheckLicense enforces.
                return 5;
            }

            License license = new License();
            license.LicensePublicKey = PublicKeyLicense;
            license.LicenseCode = vLicense;
            if (license.CheckLicenseValidate())
            {

                int printerCountLicense = 0;
                if (!int.TryParse(license.PrinterCount, out printerCountLicense))
                {
                    // A key that verifies but holds a non-numeric printer count allows no
                    // printers, the same as a key that fails to verify.
                    return 0;
                }

                return  printerCountLicense;
            }
            else
            {
                return 0;
            }
        }

        #endregion

        #region License

        /// <summary>
        /// 检查证书是否有效.
        /// </summary>
        public static EnumLicense CheckLicense(out string customer, out string printerCount,
            out string printerCountDb, out string expirattionDate, out string installDate)
        {
            customer = "";
            printerCount = "";
            printerCountDb = "";
            // Placeholder expiry of today plus 20 days, replaced below by install date plus 20
            // once the install date is known.
            var vToday = DateTime.Today.AddDays(20);
            expirattionDate = vToday.ToString("yyyy-MM-dd");
            installDate = "";

            // GetMachineCode itself calls SetMachineCode, which also creates I1 if missing, so
            // both values exist before the install date is read.
            if (string.IsNullOrEmpty(GetMachineCode()))
            {
                SetMachineCode();
                GetMachineCode();
            }

            var vInstallTime = GetInstallTime();

            if (string.IsNullOrEmpty(vInstallTime))
            {
                SetInstallTime();
                vInstallTime = GetInstallTime();
            }

            installDate = vInstallTime;

            DateTime dtInstall;
            // An install date that no longer parses is reset to today, which also starts a new
            // trial window.
            if (!DateTime.TryParse(installDate, out dtInstall))
            {
                SetInstallTime();
                vInstallTime = GetInstallTime();
                installDate = vInstallTime;
                dtInstall = DateTime.Today;
            }

            vToday = dtInstall.AddDays(20);
            expirattionDate = vToday.ToString("yyyy-MM-dd");

            //Get License from Database
            var vLicense = DbHelper.GetLicense();

            if (string.IsNullOrEmpty(vLicense))
            {
                vToday = DateTime.Today;

                // Whole days between today and install date, in either direction; installed 21
                // days ago gives 21 > 20, so TrialExpire, while exactly 20 days is still Trial.
                if ((int)Math.Abs(vToday.Subtract(DateTime.Parse(vInstallTime)).TotalDays) > 20)
                {
                    //已超出试用期限
                    return EnumLicense.TrialExpire; // Trial Expire
                }

                var printerCountDataBase = DbHelper.GetMonitoredPrinterCount();
                printerCountDb = printerCountDataBase.ToString();

                // The trial allows at most 5 monitored printers; 6 gives PrinterExceed, and
                // printerCountDb still reports the count.
                if (printerCountDataBase > 5)
                {
                    //已超出试用台数
                    return EnumLicense.PrinterExceed;
                }

                printerCount = "5";

                return EnumLicense.Trial; // Trial
            }

            License license = new License();
            license.LicensePublicKey = PublicKeyLicense;
            license.LicenseCode = vLicense;
            if (license.CheckLicenseValidate())
            {
                var licenseMachineCode = license.MachineCode;
                var printerCountLicense = license.PrinterCount;
                var vExpirationDateTime = license.ExpirationDateTime;
                customer = license.Customer;

                var cpuId = HardwareInfoHelper.GetCpuID();
                var hdId = HardwareInfoHelper.GetHardDiskID();

                // Rebuilt the way SetMachineCode writes M1, but from the install date read above,
                // so a reset I1 produces a different string from the one in an older key.
                var vMachineCode1 = String.Format("{0}|{1}:{2}", cpuId, hdId, CryptTool.Crypt.Encrypt(vInstallTime));
                // Machine code is checked before printer count and expiry, so a key from another
                // machine reports MachineCodeError even if it has also expired.
                if (vMachineCode1 != licenseMachineCode)
                {
                    return EnumLicense.MachineCodeError;
                }


                var printerCountDataBase = DbHelper.GetMonitoredPrinterCount();
                printerCountDb = printerCountDataBase.ToString();

                int printerCountLic;
                if (!int.TryParse(printerCountLicense, out printerCountLic))
                {
                    return EnumLicense.LicenseError;
                }

                // printerCount is only filled after the license value parses, so on LicenseError
                // the caller sees an empty string.
                printerCount = printerCountLicense;

                if (printerCountDataBase > printerCountLic)
                {
                    //已超出试用台数
                    return EnumLicense.PrinterExceed;
                }

                DateTime dtExpirattionDateTime;
                if (!DateTime.TryParse(vExpirationDateTime, out dtExpirattionDateTime))
                {
                    return EnumLicense.LicenseError;
                }

                expirattionDate = dtExpirattionDateTime.ToString("yyyy-MM-dd");

                // The expiry day itself still counts as valid: an expiry equal to today compares
                // as 0 and returns Ok.
                if (DateTime.Compare(dtExpirattionDateTime, DateTime.Today) >= 0)
                {
                    //OK
                    return EnumLicense.Ok;
                }
                else
                {
                    //Expire
                    return EnumLicense.Expire;
                }
            }
            else
            {
                return EnumLicense.LicenseError;
            }
        }

        /// <summary>
        /// 检查证书是否有效.
        /// </summary>
        public static EnumLicense CheckLicenseValidate(string key, out string customer, out string printerCount,
            out string printerCountDb, out string expirattionDate, out string installDate)
        {
            customer = "";
            printerCount = "";
            printerCountDb = "";
            var vToday = DateTime.Today.AddDays(20);
            expirattionDate = vToday.ToString("yyyy-MM-dd");

            // Compares against the M1 value as read, not a string rebuilt from the install date as
            // CheckLicense does.
            var vMachineCode = GetMachineCode();

            if (string.IsNullOrEmpty(vMachineCode))
            {
                SetMachineCode();
                vMachineCode = GetMachineCode();
            }

            var vInstallTime = GetInstallTime();

            if (string.IsNullOrEmpty(vInstallTime))
            {
                SetInstallTime();
                vInstallTime = GetInstallTime();
            }

            installDate = vInstallTime;

            DateTime dtInstall;
            if (!DateTime.TryParse(installDate, out dtInstall))
            {
                SetInstallTime();
                vInstallTime = GetInstallTime();
                installDate = vInstallTime;
                dtInstall = DateTime.Today;
            }

            vToday = dtInstall.AddDays(20);
            expirattionDate = vToday.ToString("yyyy-MM-dd");

            if (string.IsNullOrEmpty(key))
            {
                return EnumLicense.LicenseError;
            }

            License license = new License();
            license.LicensePublicKey = PublicKeyLicense;
            license.LicenseCode = key;
            if (license.CheckLicenseValidate())
            {
                var licenseMachineCode = license.MachineCode;
                var printerCountLicense = license.PrinterCount;
                var vExpirationDateTime = license.ExpirationDateTime;
                customer = license.Customer;

                var printerCountDataBase = DbHelper.GetMonitoredPrinterCount();
                printerCountDb = printerCountDataBase.ToString();

                int printerCountLic;
                if (!int.TryParse(printerCountLicense, out printerCountLic))
                {
                    return EnumLicense.LicenseError;
                }

                printerCount = printerCountLicense;

                // Here the printer limit is checked before the machine code, so a key for another
                // machine with too few printers reports PrinterExceed, not MachineCodeError.
                if (printerCountDataBase > printerCountLic)
                {
                    //已超出试用台数
                    return EnumLicense.PrinterExceed;
                }

                if (vMachineCode != licenseMachineCode)
                {
                    return EnumLicense.MachineCodeError;
                }

                DateTime dtExpirationDateTime;
                if (!DateTime.TryParse(vExpirationDateTime,out dtExpirationDateTime))
                {
                    return EnumLicense.LicenseError;
                }

                expirattionDate = dtExpirationDateTime.ToString("yyyy-MM-dd");

                if (DateTime.Compare(dtExpirationDateTime, DateTime.Today) >= 0)
                {
                    //OK
                    return EnumLicense.Ok;
                }
                else
                {
                    //Expire
                    return EnumLicense.Expire;
                }
            }
            else
            {
                return EnumLicense.LicenseError;
            }
        }

        #endregion
    }
}
