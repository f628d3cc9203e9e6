/*
 * Runs reversible protection of strings in two ways, plus a password generator. Encrypt and
 * Decrypt run a CBC block cipher over UTF-8 text and exchange Base64. Their key is the SHA-256
 * hash of a caller password, or s_rgbKey when none is given, and both use
 * s_rgbInitializationVector as the IV. Protect and Unprotect pass the text to Windows DPAPI
 * instead, with entropy picked the same way. Text protected by one pair reads back only through
 * the same pair with the same password, and for DPAPI the same scope.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PritaVel.Helper.CryptTool
{
    public static class Crypt
    {
        public static string Decrypt(string cipherText, string password = null)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            // CBC padding makes the ciphertext at least as long as the plaintext, so this buffer
            // is large enough; any bytes the read leaves unfilled stay zero and are trimmed at the
            // end.
            byte[] userDataBytes = new byte[cipherBytes.Length];
            using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
            {
                using (SymmetricAlgorithm symmetricAlgorithm = SymmetricAlgorithm.Create())
                {
                    symmetricAlgorithm.Mode = CipherMode.CBC;
                    // Must match Encrypt's choice: a null or empty password selects s_rgbKey,
                    // anything else its 32-byte SHA-256 hash.
                    byte[] key = string.IsNullOrEmpty(password) ? s_rgbKey : GetHashBytes(password);
                    using (ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateDecryptor(key, s_rgbInitializationVector))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
                        {
                            cryptoStream.Read(userDataBytes, 0, userDataBytes.Length);
                        }
                    }
                    symmetricAlgorithm.Clear();
                }
            }
            // TrimEnd also strips any NUL characters the original text really ended with.
            return Encoding.UTF8.GetString(userDataBytes).TrimEnd('\0');
        }

        public static string Encrypt(string plainText, string password = null)
        {
            byte[] userDataBytes = Encoding.UTF8.GetBytes(plainText);
            using (MemoryStream memoryStream = new MemoryStream(userDataBytes.Length))
            {
                using (SymmetricAlgorithm symmetricAlgorithm = SymmetricAlgorithm.Create())
                {
                    symmetricAlgorithm.Mode = CipherMode.CBC;
                    // Same key rule as Decrypt, and both share one IV, so equal text and key
                    // always give equal ciphertext.
                    byte[] key = string.IsNullOrEmpty(password) ? s_rgbKey : GetHashBytes(password);
                    using (ICryptoTransform cryptoTransform = symmetricAlgorithm.CreateEncryptor(key, s_rgbInitializationVector))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(userDataBytes, 0, userDataBytes.Length);
                            // Pads and emits the held-back last block, so the output is the text
                            // length rounded up to whole cipher blocks, with one extra block when
                            // it already fits exactly.
                            cryptoStream.FlushFinalBlock();
                        }
                    }
                    symmetricAlgorithm.Clear();
                }
                // Disposing the CryptoStream closed memoryStream, but ToArray still returns the
                // contents of a closed MemoryStream.
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        public static string GenerateRandomPassword()
        {
            byte[] randomBytes = new byte[12];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
                char[] prefixChars = new char[] { (char)NextInt(random, 'A', 'Z'), (char)NextInt(random, '0', '9'), (char)NextInt(random, 'a', 'z')};

                // Twelve random bytes give 16 Base64 characters with no '=' padding, so the result
                // is 19 characters: uppercase, digit, lowercase, then Base64 that may contain '+'
                // and '/'.
                return string.Format("{0}{1}", new string(prefixChars), Convert.ToBase64String(randomBytes).Replace("=", string.Empty));
            }
        }

        private static int NextInt(RandomNumberGenerator random, int minValue, int maxValue)
        {
            byte[] buffer = new byte[4];
            random.GetBytes(buffer);
            // The remainder runs from 0 to maxValue − minValue − 1, so maxValue itself never comes
            // back: for 'A' and 'Z' the span is 25 and results run from 'A' to 'Y'.
            return minValue + (int)(BitConverter.ToUInt32(buffer, 0) % (uint)(maxValue - minValue));
        }

        private static byte[] GetEntropy(string seed)
        {
            // A null or empty seed uses s_entropy; otherwise its SHA-256 hash is the entropy, so
            // Unprotect must get the same password.
            return (string.IsNullOrEmpty(seed)) ? s_entropy : GetHashBytes(seed);
        }

        private static byte[] GetHashBytes(string inputString)
        {
            using (SHA256Managed hashProvider = new SHA256Managed())
            {
                return hashProvider.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            }
        }

        public static string Protect(string plainText, string password = null, bool bUserScope = false)
        {
            // The default LocalMachine scope lets any account on this machine unprotect the
            // result; CurrentUser ties it to the calling user.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText),
                                                                GetEntropy(password),
                                                                bUserScope ? DataProtectionScope.CurrentUser:DataProtectionScope.LocalMachine));
        }

        public static string SafeDecrypt(string cipherText)
        {
            // No password is passed, so only text encrypted with the built-in key can be read
            // here.
            return string.IsNullOrEmpty(cipherText) ? string.Empty : Decrypt(cipherText);
        }

        public static string Unprotect(string cipherText, string password = null, bool bUserScope = false)
        {
            byte[] passwordBytes = ProtectedData.Unprotect(Convert.FromBase64String(cipherText),
                                                            GetEntropy(password),
                                                            bUserScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(passwordBytes).TrimEnd('\0');
        }

        public static RijndaelManaged CryptoTransformer
        {
            get
            {
                // Each call builds a new RijndaelManaged holding the key and IV that the
                // password-less Encrypt and Decrypt use; the caller owns and should dispose it.
                return new RijndaelManaged { Key = s_rgbKey, IV = s_rgbInitializationVector };
            }
        }

        private static readonly byte[] s_entropy = GetHashBytes("VelmeLia");
        private static readonly byte[] s_rgbInitializationVector = Convert.FromBase64String("vijc1T2OaNYwodpHH3aPcg==");
        private static readonly byte[] s_rgbKey = Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA="); // 256 length base64 encoded
    }
}
