/*
 * Does RSA arithmetic directly with the BigInteger type's modPow on UTF-8 text cut into blocks,
 * without padding, and packs RSA key parts into compact Base64 strings. GetRASKey exports a new
 * pair as two such strings, and ComponentKey and ResolveKey pack and unpack them. The Encrypt and
 * Decrypt overloads accept those strings, raw BigIntegers or an RSACryptoServiceProvider, and all
 * of them funnel into EncryptStringToBytes and DecryptStringFromBytes. Either exponent can encrypt
 * as long as the other decrypts, so private-key encryption with public-key decryption works as
 * well as the reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PritaVel.Helper.CryptTool
{
    public static class RSAHelper
    {
        //公钥格式 ： 8位长度 + ExponentBytes + ModelBytes

        public static int RsaKeySize = 1024;

        public struct RSAKey
        {
            public string PublicKey { get; set; }
            public string PrivateKey { get; set; }
        }

        /// <summary>
        /// 获取RSA公钥私钥
        /// </summary>
        /// <returns></returns>
        public static RSAKey GetRASKey()
        {
            // UseMachineKeyStore is static, so this setting applies to every
            // RSACryptoServiceProvider created afterwards in the process.
            RSACryptoServiceProvider.UseMachineKeyStore = true;
            using (RSACryptoServiceProvider p = new RSACryptoServiceProvider(RsaKeySize))
            {
                var rp = p.ExportParameters(true);  //True时包含私钥，False只包含公钥
                string publicKey = ComponentKey(rp.Exponent, rp.Modulus);
                // The private string keeps just D and the modulus; the primes and CRT values are
                // dropped.
                string privateKey = ComponentKey(rp.D, rp.Modulus);

                return new RSAKey() { PublicKey = publicKey, PrivateKey = privateKey };
            }
        }

        /// <summary>
        /// 合并秘钥
        /// </summary>
        /// <returns></returns>
        public static string ComponentKey(byte[] b1, byte[] b2)
        {
            // The first byte records b1's length, and the cast keeps only its low 8 bits, so b1
            // must be at most 255 bytes. Example: a 3-byte exponent and a 128-byte modulus give 1
            // + 3 + 128 = 132 bytes before Base64.
            List<byte> keys = new List<byte>() { (byte)b1.Length };

            keys.AddRange(b1);
            keys.AddRange(b2);
            return Convert.ToBase64String(keys.ToArray());
        }

        //解析一个字符串成已知的两个字节
        public static void ResolveKey(string key, out byte[] b1, out byte[] b2)
        {
            var k = Convert.FromBase64String(key);

            // k[0] sizes b1, and b2 takes everything after it; in the 132-byte example b1 gets
            // bytes 1 to 3 and b2 the 128 bytes from index 4.
            b1 = new byte[k[0]];
            b2 = new byte[k.Length - k[0] - 1];

            int index = 1;  //去掉前面的标识
            int m1 = 0;
            int m2 = 0;
            for (; index < k.Length; index++)
            {
                // Index 0 holds the length, so indexes 1 through k[0] inclusive belong to b1.
                if (index <= k[0])
                {
                    b1[m1++] = k[index];
                }
                else
                {
                    b2[m2++] = k[index];
                }
            }
        }

        //加密函数
        private static byte[] EncryptToBytes(byte[] block, BigInteger d, BigInteger n)
        {
            // The block is taken as a number and raised to d modulo n; it must be numerically
            // below n to come back intact.
            BigInteger decrypt = new BigInteger(block);

            // DEC is decrypted the secure data 
            var enBytes = decrypt.modPow(d, n).getBytes();
            //密文不足一段时在前面补0，解密才能按BlockSize分段
            return new byte[BlockSize - enBytes.Length].Concat(enBytes).ToArray();
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="sourceString">原字符串</param>
        /// <param name="d">D或Exponent</param>
        /// <param name="n">Modulus</param>
        /// <returns></returns>
        public static byte[] EncryptStringToBytes(string sourceString, BigInteger d, BigInteger n)
        {
            //将字符串转换成byte数组方便处理
            byte[] sourceBytes = Encoding.UTF8.GetBytes(sourceString);
            // Plaintext goes in chunks of CanUsedBlockSize, 1024/8 − 11 = 117 bytes, while each
            // encrypted chunk is BlockSize = 128 bytes. Both fields are set once at type
            // initialization, so later changes to RsaKeySize leave them unchanged. Example: 300
            // UTF-8 bytes become chunks of 117, 117 and 66 and produce 3 × 128 = 384 bytes.
            var blockSize = CanUsedBlockSize;

            //输入的byte数组长度
            int len = sourceBytes.Length;

            int i = 0;
          

            byte[] enBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);
                // The loop runs while bytes remain; an empty string never enters it and yields an
                // empty array.
                while (len - i * blockSize > 0)
                {
                    byte[] block;
                    // A remainder of exactly blockSize takes the else branch, which builds a block
                    // of the same size.
                    if (len - i * blockSize > blockSize)
                    {
                        block = new byte[blockSize];
                        for (int j = 0; j < blockSize; j++)
                        {
                            block[j] = sourceBytes[i * blockSize + j];
                        }
                    }
                    else
                    {
                        block = new byte[len - i * blockSize];
                        for (int j = 0; j < len - i * blockSize; j++)
                        {
                            block[j] = sourceBytes[i * blockSize + j];
                        }
                    }
                    var enBytesPart = EncryptToBytes(block, d, n);
                    // BinaryWriter writes a byte array with no length prefix, so the output is a
                    // plain concatenation of fixed-size blocks.
                    writer.Write(enBytesPart);
                    i++;
                }
                enBytes = ms.ToArray();
                writer.Close();
            }

            return enBytes;
        }

        /// <summary>
        /// The key string decides the direction: a private string supplies D, a public one the
        /// exponent, each with the modulus.
        /// </summary>
        public static byte[] EncryptStringToBytes(string sourceString, string key)
        {
            //解析私钥
            ResolveKey(key, out byte[] bd, out byte[] bn);
            //加密
            BigInteger d = new BigInteger(bd);
            BigInteger n = new BigInteger(bn);
            return EncryptStringToBytes(sourceString, d, n);
        }

        /// <summary>
        /// Exporting with true requires the provider to hold the private key.
        /// </summary>
        public static byte[] EncryptStringToBytesWithPrivateKey(string sourceString, RSACryptoServiceProvider key)
        {
            //解析私钥
            var rp = key.ExportParameters(true);
            //decrypt 为D
            BigInteger d = new BigInteger(rp.D);
            BigInteger n = new BigInteger(rp.Modulus);
            //加密
            return EncryptStringToBytes(sourceString, d, n);
        }

        /// <summary>
        /// Only the public exponent is used; the result decrypts with D, for example through
        /// DecryptStringFromBytesWithPrivateKey.
        /// </summary>
        public static byte[] EncryptStringToBytesWithPublicKey(string sourceString, RSACryptoServiceProvider key)
        {
            //解析公钥
            var rp = key.ExportParameters(false);
            BigInteger e = new BigInteger(rp.Exponent);
            BigInteger n = new BigInteger(rp.Modulus);
            //加密
            return EncryptStringToBytes(sourceString, e, n);
        }

        /// <summary>
        /// 加密为Base64串
        /// </summary>
        /// <param name="sourceString">原字符串</param>
        /// <param name="d">D或Exponent</param>
        /// <param name="n">Modulus</param>
        /// <returns></returns>
        public static string EncryptStringToBase64String(string sourceString, BigInteger d, BigInteger n)
        {
            // The 384-byte example becomes 512 Base64 characters.
            return Convert.ToBase64String(EncryptStringToBytes(sourceString, d, n));
        }

        public static string EncryptStringToBase64String(string sourceString, string key)
        {
            //解析私钥
            ResolveKey(key, out byte[] bd, out byte[] bn);
            //decrypt 为D
            BigInteger d = new BigInteger(bd);
            BigInteger n = new BigInteger(bn);
            return EncryptStringToBase64String(sourceString, d, n);
        }

        public static string EncryptStringToBase64StringWithPrivateKey(string sourceString, RSACryptoServiceProvider key)
        {
            //解析私钥
            var rp = key.ExportParameters(true);
            //decrypt 为D
            BigInteger d = new BigInteger(rp.D);
            BigInteger n = new BigInteger(rp.Modulus);
            return EncryptStringToBase64String(sourceString, d, n);
        }

        public static string EncryptStringToBase64StringWithPublicKey(string sourceString, RSACryptoServiceProvider key)
        {
            //解析公钥
            var rp = key.ExportParameters(false);
            BigInteger e = new BigInteger(rp.Exponent);
            BigInteger n = new BigInteger(rp.Modulus);
            return EncryptStringToBase64String(sourceString, e, n);
        }

        //解密函数
        private static byte[] PublicDecryptToBytes(byte[] block, BigInteger e, BigInteger n)
        {
            // Unlike EncryptToBytes, the result is not padded, because recovered plaintext chunks
            // vary in length and are simply concatenated.
            BigInteger encrypt = new BigInteger(block);
            // ENC is encrypted the key
            return encrypt.modPow(e, n).getBytes();
        }

        /// <summary>
        /// Bytes per encrypted block, 1024/8 = 128. Static initializers run in textual order and
        /// RsaKeySize is declared earlier, so this reads 1024.
        /// </summary>
        public static int BlockSize = RsaKeySize / 8;

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="encryptBytes">加密字节</param>
        /// <param name="e">Exponent或D</param>
        /// <param name="n">Modulus</param>
        /// <returns></returns>
        public static string DecryptStringFromBytes(byte[] encryptBytes, BigInteger e, BigInteger n)
        {
          
            string sourceString;
            //进行公开密钥解密

            //处理数据

            int i = 0;
            int len = encryptBytes.Length;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);
                byte[] deBytes;
                // Cuts the input into BlockSize pieces that match EncryptToBytes' padded output:
                // 384 bytes give three 128-byte blocks, and a length that is not a multiple of 128
                // ends with a short block.
                while (len - i * BlockSize > 0)
                {
                    byte[] block;
                    if (len - i * BlockSize > BlockSize)
                    {
                        block = new byte[BlockSize];
                        for (int j = 0; j < BlockSize; j++)
                        {
                            block[j] = encryptBytes[i * BlockSize + j];
                        }
                    }
                    else
                    {
                        block = new byte[len - i * BlockSize];
                        for (int j = 0; j < len - i * BlockSize; j++)
                        {
                            block[j] = encryptBytes[i * BlockSize + j];
                        }
                    }
                    //为每段子数组进行RSA解密，将结果写入内存流。
                    var deBytesPart = PublicDecryptToBytes(block, e, n);
                    // Chunks are joined before UTF-8 decoding, so a multi-byte character split
                    // across two 117-byte plaintext chunks comes back whole.
                    writer.Write(deBytesPart);
                    i++;
                }
                deBytes = ms.ToArray();
                //将解密得到的byte[]原文转成string 
                sourceString = Encoding.UTF8.GetString(deBytes);
                writer.Close();
            }
            return sourceString;
        }

        /// <summary>
        /// Takes either string from GetRASKey: a public one supplies the exponent, a private one D.
        /// </summary>
        public static string DecryptStringFromBytes(byte[] encryptBytes, string key)
        {
            //解析私钥
            ResolveKey(key, out byte[] be, out byte[] bn);
            //解密
            BigInteger e = new BigInteger(be);
            BigInteger n = new BigInteger(bn);
            return DecryptStringFromBytes(encryptBytes, e, n);
        }

        public static string DecryptStringFromBytesWithPublicKey(byte[] encryptBytes, RSACryptoServiceProvider key)
        {
            //解析公钥
            var rp = key.ExportParameters(false);
            BigInteger e = new BigInteger(rp.Exponent);
            BigInteger n = new BigInteger(rp.Modulus);
            //解密
            return DecryptStringFromBytes(encryptBytes, e, n);
        }

        /// <summary>
        /// Needs a provider holding the private key, and reverses the public-key encrypt overloads.
        /// </summary>
        public static string DecryptStringFromBytesWithPrivateKey(byte[] encryptBytes, RSACryptoServiceProvider key)
        {
            //解析私钥
            var rp = key.ExportParameters(true);
            //decrypt 为D
            BigInteger decrypt = new BigInteger(rp.D);
            BigInteger n = new BigInteger(rp.Modulus);
            //解密
            return DecryptStringFromBytes(encryptBytes, decrypt, n);
        }

        /// <summary>
        /// Reverses EncryptStringToBase64String when given the other key string of the pair.
        /// </summary>
        public static string DecryptStringFromBase64String(string enc, string key)
        {
            return DecryptStringFromBytes(Convert.FromBase64String(enc), key);
        }

        public static string DecryptStringFromBase64String(string enc, BigInteger e, BigInteger n)
        {
            return DecryptStringFromBytes(Convert.FromBase64String(enc), e, n);
        }

        public static string DecryptStringFromBase64StringWithPublicKey(string enc, RSACryptoServiceProvider key)
        {
            return DecryptStringFromBytesWithPublicKey(Convert.FromBase64String(enc),key);
        }

        public static string DecryptStringFromBase64StringWithPrivateKey(string enc, RSACryptoServiceProvider key)
        {
            return DecryptStringFromBytesWithPrivateKey(Convert.FromBase64String(enc),key);
        }

        /// <summary>
        /// 传入整数
        /// </summary>
        public static int CanUsedBlockSize = RsaKeySize / 8 - 11;
    }
}
