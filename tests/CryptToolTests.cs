/*
 * Round-trip checks for Crypt's text encryption, its Protect and Unprotect pair and its random
 * passwords, and for RSAHelper's block-wise RSA over Base64 text in both key directions. Each test
 * decrypts what it just encrypted, so the assertions pin how the methods fit together rather than
 * fixed cipher texts. The RSA tests turn the parts of a TestKeys.Rsa provider into RSAHelper's
 * string keys through ComponentKey.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using PritaVel.Helper.CryptTool;
using Xunit;

namespace PritaVel.Tests
{
    public class CryptToolTests
    {
        /// <summary>
        /// The Chinese part checks that multi-byte UTF-8 characters survive the round trip.
        /// </summary>
        private const string Text = "打印机计数器 - printer counter text, longer than one cipher block";

        /// <summary>
        /// A wrong key can either fail the padding check, which throws, or decrypt to garbage; both
        /// come out as something other than Text, so the assertions hold whichever happens.
        /// </summary>
        private static string DecryptOrNull(string cipherText, string password)
        {
            try
            {
                return Crypt.Decrypt(cipherText, password);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        [Fact]
        public void Crypt_EncryptThenDecryptGivesTheTextBack()
        {
            var cipherText = Crypt.Encrypt(Text);
            Assert.NotEqual(Text, cipherText);
            Assert.Equal(Text, Crypt.Decrypt(cipherText));
            Assert.Equal(Text, Crypt.SafeDecrypt(cipherText));
            // Decrypting Encrypt's Base64 output directly with Crypt.CryptoTransformer must give
            // the text, so Encrypt without a password uses that transformer's key.
            using (var decryptor = Crypt.CryptoTransformer.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(cipherText);
                Assert.Equal(Text, Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length)));
            }

            var withPassword = Crypt.Encrypt(Text, "password");
            Assert.NotEqual(cipherText, withPassword);
            Assert.Equal(Text, Crypt.Decrypt(withPassword, "password"));
            // Both a wrong password and a null password must fail to give back text that was
            // encrypted with "password".
            Assert.NotEqual(Text, DecryptOrNull(withPassword, "wrong password"));
            Assert.NotEqual(Text, DecryptOrNull(withPassword, null));
        }

        [Fact]
        public void Crypt_SafeDecryptOfEmptyTextIsEmpty()
        {
            // SafeDecrypt gives "" for empty and for null input instead of throwing.
            Assert.Equal("", Crypt.SafeDecrypt(""));
            Assert.Equal("", Crypt.SafeDecrypt(null));
        }

        [Fact]
        public void Crypt_ProtectThenUnprotectGivesTheTextBack()
        {
            // The second round trip passes null as the password and true as the third argument on
            // both sides; a wrong password must throw rather than return text.
            var machine = Crypt.Protect(Text, "password");
            Assert.Equal(Text, Crypt.Unprotect(machine, "password"));
            Assert.Equal(Text, Crypt.Unprotect(Crypt.Protect(Text, null, true), null, true));
            Assert.Throws<CryptographicException>(() => Crypt.Unprotect(machine, "wrong password"));
        }

        [Fact]
        public void Crypt_GenerateRandomPasswordHasItsShape()
        {
            var password = Crypt.GenerateRandomPassword();

            // One upper-case letter, one digit and one lower-case letter, then 16 Base64
            // characters, 19 in all; two calls must differ.
            Assert.Matches("^[A-Z][0-9][a-z][A-Za-z0-9+/]{16}$", password);
            Assert.NotEqual(password, Crypt.GenerateRandomPassword());
        }

        [Fact]
        public void RSAHelper_PrivateKeyEncryptionComesBackThroughThePublicKey()
        {
            // The 150 padding characters push the UTF-8 text past one RSA block, so the cipher
            // text is exactly two blocks of RSAHelper.BlockSize bytes.
            var text = "M=cpu|disk:install;C=客户;P=10;E=2099-12-31;" + new string('x', 150);
            using (var rsa = TestKeys.Rsa())
            {
                var parameters = rsa.ExportParameters(true);
                // The private key pairs D with the modulus and the public key pairs the exponent
                // with it; text is encrypted with the private pair and read back with the public
                // pair.
                var privateKey = RSAHelper.ComponentKey(parameters.D, parameters.Modulus);
                var publicKey = RSAHelper.ComponentKey(parameters.Exponent, parameters.Modulus);

                var cipherText = RSAHelper.EncryptStringToBase64String(text, privateKey);
                Assert.Equal(2 * RSAHelper.BlockSize, Convert.FromBase64String(cipherText).Length);
                Assert.Equal(text, RSAHelper.DecryptStringFromBase64String(cipherText, publicKey));
                // Decrypting with the private pair must not give the text back.
                Assert.NotEqual(text, RSAHelper.DecryptStringFromBase64String(cipherText, privateKey));

                // The provider overload must give byte-for-byte the same output as the string-key
                // call, so private-key encryption here is repeatable, with no random padding.
                Assert.Equal(cipherText, RSAHelper.EncryptStringToBase64StringWithPrivateKey(text, rsa));
                Assert.Equal(text, RSAHelper.DecryptStringFromBase64StringWithPublicKey(cipherText, rsa));

                // The first cipher block of this text has a leading zero byte.
                var zeroLed = "printer 72 counter report " + new string('x', 120);
                Assert.Equal(zeroLed, RSAHelper.DecryptStringFromBase64String(RSAHelper.EncryptStringToBase64String(zeroLed, privateKey), publicKey));
            }
        }

        [Fact]
        public void RSAHelper_ProviderWithOnlyThePublicKeyEncryptsAndDecrypts()
        {
            var text = "M=cpu|disk:install;C=客户;P=10;E=2099-12-31;" + new string('x', 150);
            using (var rsa = TestKeys.Rsa())
            using (var publicOnly = new RSACryptoServiceProvider())
            {
                // ExportParameters(false) carries only the exponent and the modulus, so publicOnly
                // holds just the public half.
                publicOnly.ImportParameters(rsa.ExportParameters(false));

                var cipherText = RSAHelper.EncryptStringToBase64StringWithPublicKey(text, publicOnly);
                // The Base64 and byte overloads of public-key encryption must agree.
                Assert.Equal(cipherText, Convert.ToBase64String(RSAHelper.EncryptStringToBytesWithPublicKey(text, publicOnly)));
                Assert.Equal(text, RSAHelper.DecryptStringFromBase64StringWithPrivateKey(cipherText, rsa));
                // The public half alone is enough to read text encrypted with the private half.
                Assert.Equal(text, RSAHelper.DecryptStringFromBase64StringWithPublicKey(
                    RSAHelper.EncryptStringToBase64StringWithPrivateKey(text, rsa), publicOnly));
            }
        }

        [Fact]
        public void RSAHelper_GetRASKeyGivesKeysThatResolveToExponentAndModulus()
        {
            // ResolveKey splits each string key back into its two byte arrays: exponent and
            // modulus for the public key, D and modulus for the private key. The exponent must be
            // the three bytes 1, 0, 1, and both moduli must be the same block-long array.
            var key = RSAHelper.GetRASKey();

            byte[] exponent, modulus, d, privateModulus;
            RSAHelper.ResolveKey(key.PublicKey, out exponent, out modulus);
            RSAHelper.ResolveKey(key.PrivateKey, out d, out privateModulus);
            Assert.Equal(new byte[] { 1, 0, 1 }, exponent);
            Assert.Equal(RSAHelper.BlockSize, modulus.Length);
            Assert.Equal(modulus, privateModulus);
        }
    }
}
