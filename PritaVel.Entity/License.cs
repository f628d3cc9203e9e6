/*
 * Stores encrypted license values in the registry under hashed value names and validates a license
 * code. CheckLicenseValidate needs LicenseCode and LicensePublicKey set first. It decrypts the
 * code, checks an embedded MD5 over the text before it, and only then fills the fields behind the
 * read-only properties.
 */
using PritaVel.Helper.CryptTool;
using System;
using System.Text;

namespace PritaVel.Entity
{
    public class License
    {
        /// <summary>
        /// Both registry helpers open this path under HKEY_CLASSES_ROOT, so reads and writes meet
        /// at the same subkey.
        /// </summary>
        private static string LicenseRegistryPath = @"SOFTWARE\VelmeLia\PrintCounter\Licensing";
        private static string Product = "PrintCounter";
        private static string Company = "VelmeLia";

        private string _printerCount;
        private string _expirationDateTime;
        private string _machineCode;
        private string _installTime;
        private string _customer;
        private bool _isActive;

        public string LicensePublicKey { get; set; }
        public string LicenseCode { get; set; }

        public string MachineCode
        {
            get { return _machineCode; }
        }

        public string PrinterCount
        {
            get { return _printerCount; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        public string Customer
        {
            get { return _customer; }
        }

        public string ExpirationDateTime
        {
            get { return _expirationDateTime; }
        }


        public string InstallTime
        {
            get { return _installTime; }
        }

        public string Name { get; set; }
        public string Contact { get; set; }
        public string Address { get; set; }
        public string Mail { get; set; }
        public string Phone { get; set; }
        public string WebSite { get; set; }
        public string ActiveCode { get; set; }
        public int Printers { get; set; }

        /// <summary>
        /// Returns null when the subkey or the hashed value is absent; otherwise it passes the
        /// stored text through Crypt.Decrypt.
        /// </summary>
        public static string GetLicenseRegistryKeyValue(string valueName)
        {
            using (Microsoft.Win32.RegistryKey writekey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(LicenseRegistryPath))
            {
                if (writekey != null)
                {
                    string result = (string)writekey.GetValue(HashedValueName(valueName, Product, Company));
                    if (result != null)
                        return Crypt.Decrypt(result);
                }
                return null;
            }
        }

        /// <summary>
        /// CreateSubKey opens the subkey or creates it if missing. The value is written under the
        /// same hashed name the getter looks up, replacing any earlier value.
        /// </summary>
        public static void SetLicenseRegistryKeyValue(string valueName, string val)
        {
            using (Microsoft.Win32.RegistryKey writekey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(LicenseRegistryPath))
            {
                writekey.SetValue(HashedValueName(valueName, Product, Company), Crypt.Encrypt(val));
            }
        }

        /// <summary>
        /// TransformBlock followed by TransformFinalBlock hashes the concatenated UTF-8 bytes of
        /// all three strings, so a name differs whenever any one of them differs.
        /// </summary>
        private static string HashedValueName(string valueName, string product, string company)
        {
            using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(valueName);
                md5.TransformBlock(bytes, 0, bytes.Length, bytes, 0);
                bytes = System.Text.Encoding.UTF8.GetBytes(product);
                md5.TransformBlock(bytes, 0, bytes.Length, bytes, 0);
                bytes = System.Text.Encoding.UTF8.GetBytes(company);
                md5.TransformFinalBlock(bytes, 0, bytes.Length);
                // A 16-byte digest gives 24 Base64 characters ending in "=="; stripping '=', '+'
                // and '/' leaves at most 22 letters and digits.
                return Convert.ToBase64String(md5.Hash).Replace("=", String.Empty).Replace("+", String.Empty).Replace("/", String.Empty);
            }
        }

        public bool CheckLicenseValidate()
        {
            if (string.IsNullOrEmpty(LicenseCode) || string.IsNullOrEmpty(LicensePublicKey))
            {
                return false;
            }

            string decodedLicense;
            decodedLicense = RSAHelper.DecryptStringFromBase64String(LicenseCode, LicensePublicKey);
            string[] splitedLicense = decodedLicense.Split(new char[] { ';' });
            // Fewer than four ';' segments is rejected before any field lookup.
            if (splitedLicense.Length < 4)
            {
                return false;
            }

            string licenseMD5 = FindFunction(splitedLicense, "MD5");
            // Example: for "M=A1;C=Shop;P=25;E=x;MD5=h" the prefix is "M=A1;C=Shop;P=25;E=x", and
            // h must equal GetMD5 of that prefix.
            int indexMD5 = decodedLicense.LastIndexOf(";MD5=");
            if (indexMD5 < 0)
            {
                return false;
            }
            string licenseStrForMD5 = decodedLicense.Substring(0, indexMD5);
            if (licenseMD5 != GetMD5(licenseStrForMD5))
            {
                return false;
            }

            // These fields are set only after the digest matches. A key that is absent yields an
            // empty string, not null.
            _machineCode = FindFunction(splitedLicense, "M");
            _customer = FindFunction(splitedLicense, "C");
            _printerCount = FindFunction(splitedLicense, "P");
            _expirationDateTime = FindFunction(splitedLicense, "E");
            return true;
        }

        /// <summary>
        /// Returns the text after the first '=' of the first segment whose key matches functionKey
        /// regardless of case, so a value may itself contain '='. Returns "" when nothing matches.
        /// </summary>
        private string FindFunction(string[] licenseStrings ,string functionKey)
        {
            string result = "";
            foreach (var li in licenseStrings)
            {
                int index = li.IndexOf('=');
                // index > 0 skips segments with no '=' and segments that start with '=', which
                // would have an empty key.
                if (index > 0)
                {
                    string key = li.Substring(0, index);
                    string value = li.Substring(index+1);
                    if(key.ToLower() == functionKey.ToLower())
                    {
                        return value;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Produces 32 lowercase hex digits, the form the license's MD5 field is compared against.
        /// </summary>
        private string GetMD5(string sDataIn)
        {
            byte[] digestData;
            using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(sDataIn);
                digestData = md5.ComputeHash(data);
                md5.Clear();
            }
            string sDigest = "";
            for (int len = 0; len < digestData.Length; ++len)
            {
                // ToString("X") drops a leading zero, which the padding puts back: byte 0x0A gives
                // "A", then "0A", and "0a" after ToLower.
                sDigest += digestData[len].ToString("X").PadLeft(2, '0');
            }
            return sDigest.ToLower();
        }

    }
}
