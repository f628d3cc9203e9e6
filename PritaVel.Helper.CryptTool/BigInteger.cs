using System.Linq;

namespace PritaVel.Helper.CryptTool
{
    /// <summary>
    /// 无符号大整数，按大端字节读写，供RSAHelper使用。
    /// </summary>
    public class BigInteger
    {
        private readonly System.Numerics.BigInteger _value;

        /// <summary>
        /// Reads the bytes as an unsigned big-endian number.
        /// </summary>
        public BigInteger(byte[] bytes)
        {
            // System.Numerics reads little-endian two's complement, so the bytes are reversed and
            // a zero byte is added on top to keep the number positive.
            var littleEndian = bytes.Reverse().Concat(new byte[] { 0 }).ToArray();
            _value = new System.Numerics.BigInteger(littleEndian);
        }

        private BigInteger(System.Numerics.BigInteger value)
        {
            _value = value;
        }

        public BigInteger modPow(BigInteger exponent, BigInteger modulus)
        {
            return new BigInteger(System.Numerics.BigInteger.ModPow(_value, exponent._value, modulus._value));
        }

        /// <summary>
        /// The big-endian bytes of the number, without leading zero bytes.
        /// </summary>
        public byte[] getBytes()
        {
            return _value.ToByteArray().Reverse().SkipWhile(b => b == 0).ToArray();
        }
    }
}
