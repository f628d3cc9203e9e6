using System;
using System.IO;
using System.Security.Cryptography;

namespace PritaVel.Tests
{
    /// <summary>
    /// The fixed RSA key pair in data/rsa-key.xml, so that every run encrypts the same way.
    /// It is a test key only; the product's licence key is not among the test data.
    /// </summary>
    public static class TestKeys
    {
        public static RSACryptoServiceProvider Rsa()
        {
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "rsa-key.xml")));
            return rsa;
        }
    }
}
