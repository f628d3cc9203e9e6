// Replacement for the SnmpSharpNet library (not served by any package registry here): SNMP v1 and
// v2c messages and their BER encoding, written from RFC 1157, RFC 1905 and X.690.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SnmpSharpNet
{
    /// <summary>
    /// SNMP v1 and v2c messages with BER encoding for get, get-next and get-bulk requests.
    /// SnmpVersion here lacks the Ver3 member that the library has.
    /// </summary>
    public enum SnmpVersion
    {
        Ver1 = 0,
        Ver2 = 1
    }

    /// <summary>
    /// PDU tags.
    /// </summary>
    public enum PduType
    {
        Get = 0xA0,
        GetNext = 0xA1,
        GetBulk = 0xA5
    }

    public class Pdu
    {
        public Pdu(PduType type)
        {
            Type = type;
            VbList = new VbCollection();
        }

        internal PduType Type { get; private set; }
        public VbCollection VbList { get; private set; }
        public int RequestId { get; set; }
        public int ErrorStatus { get; internal set; }
        public int NonRepeaters { get; set; }
        public int MaxRepetitions { get; set; }
    }

    public abstract class SnmpPacket
    {
        public Pdu Pdu { get; internal set; }
    }

    public class SnmpV1Packet : SnmpPacket
    {
    }

    public class SnmpV2Packet : SnmpPacket
    {
    }

    /// <summary>
    /// Encodes requests and decodes replies in BER.
    /// </summary>
    internal static class Ber
    {
        public static byte[] EncodeMessage(SnmpVersion version, OctetString community, Pdu pdu)
        {
            var vbs = new List<byte>();
            foreach (var vb in pdu.VbList)
            {
                vbs.AddRange(Tlv(0x30, Tlv(0x06, EncodeOid(vb.Oid.Parts)).Concat(Tlv(0x05, new byte[0]))));
            }

            var isBulk = pdu.Type == PduType.GetBulk;
            var body = Tlv(0x02, EncodeInteger(pdu.RequestId))
                .Concat(Tlv(0x02, EncodeInteger(isBulk ? pdu.NonRepeaters : 0)))
                .Concat(Tlv(0x02, EncodeInteger(isBulk ? pdu.MaxRepetitions : 0)))
                .Concat(Tlv(0x30, vbs));
            var message = Tlv(0x02, EncodeInteger((int)version))
                .Concat(Tlv(0x04, community.Data))
                .Concat(Tlv((byte)pdu.Type, body));
            return Tlv(0x30, message).ToArray();
        }

        public static SnmpPacket DecodeMessage(byte[] data)
        {
            var message = new Reader(data).Read(0x30);
            var version = message.ReadInteger();
            message.Read(0x04);
            byte tag;
            var body = message.Read(out tag);

            // A reply carries tag 0xA2, which no member of this stub's PduType names, whereas the
            // library's PduType names Response and its other PDU kinds.
            var pdu = new Pdu((PduType)tag);
            pdu.RequestId = (int)body.ReadInteger();
            pdu.ErrorStatus = (int)body.ReadInteger();
            // error-index
            body.ReadInteger();
            var vbs = body.Read(0x30);
            while (!vbs.AtEnd)
            {
                var vb = vbs.Read(0x30);
                var oid = new Oid(DecodeOid(vb.Read(0x06).Bytes));
                pdu.VbList.Add(new Vb(oid, vb.ReadValue()));
            }

            // Any version number other than 0 gives an SnmpV2Packet here.
            SnmpPacket packet = version == (long)SnmpVersion.Ver1 ? (SnmpPacket)new SnmpV1Packet() : new SnmpV2Packet();
            packet.Pdu = pdu;
            return packet;
        }

        private static IEnumerable<byte> Tlv(byte tag, IEnumerable<byte> content)
        {
            var bytes = content.ToArray();
            var length = new List<byte>();
            if (bytes.Length < 0x80)
            {
                length.Add((byte)bytes.Length);
            }
            else
            {
                for (var n = bytes.Length; n > 0; n >>= 8)
                {
                    length.Insert(0, (byte)n);
                }
                length.Insert(0, (byte)(0x80 | length.Count));
            }
            return new[] { tag }.Concat(length).Concat(bytes);
        }

        private static byte[] EncodeInteger(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (!((value == 0 && bytes[0] < 0x80) || (value == -1 && bytes[0] >= 0x80)));
            return bytes.ToArray();
        }

        private static byte[] EncodeOid(uint[] parts)
        {
            var bytes = new List<byte>();
            var subIds = new[] { parts[0] * 40 + parts[1] }.Concat(parts.Skip(2));
            foreach (var subId in subIds)
            {
                var group = new List<byte> { (byte)(subId & 0x7F) };
                for (var rest = subId >> 7; rest > 0; rest >>= 7)
                {
                    group.Insert(0, (byte)(0x80 | (rest & 0x7F)));
                }
                bytes.AddRange(group);
            }
            return bytes.ToArray();
        }

        private static uint[] DecodeOid(byte[] bytes)
        {
            var subIds = new List<uint>();
            uint current = 0;
            foreach (var b in bytes)
            {
                current = (current << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    subIds.Add(current);
                    current = 0;
                }
            }
            var first = Math.Min(subIds[0] / 40, 2);
            return new[] { first, subIds[0] - first * 40 }.Concat(subIds.Skip(1)).ToArray();
        }

        /// <summary>
        /// Reads TLVs from a part of a buffer.
        /// </summary>
        private class Reader
        {
            private readonly byte[] _data;
            private int _position;
            private readonly int _end;

            public Reader(byte[] data)
                : this(data, 0, data.Length)
            {
            }

            private Reader(byte[] data, int start, int end)
            {
                _data = data;
                _position = start;
                _end = end;
            }

            public bool AtEnd
            {
                get { return _position >= _end; }
            }

            public byte[] Bytes
            {
                get { return _data.Skip(_position).Take(_end - _position).ToArray(); }
            }

            public Reader Read(out byte tag)
            {
                tag = _data[_position++];
                int length = _data[_position++];
                if (length >= 0x80)
                {
                    var count = length & 0x7F;
                    length = 0;
                    for (var i = 0; i < count; i++)
                    {
                        length = (length << 8) | _data[_position++];
                    }
                }
                if (_position + length > _end)
                {
                    throw new FormatException("SNMP message is truncated.");
                }
                var content = new Reader(_data, _position, _position + length);
                _position += length;
                return content;
            }

            public Reader Read(byte expectedTag)
            {
                byte tag;
                var content = Read(out tag);
                if (tag != expectedTag)
                {
                    throw new FormatException(string.Format("Expected BER tag {0:X2}, found {1:X2}.", expectedTag, tag));
                }
                return content;
            }

            public long ReadInteger()
            {
                return Signed(Read(0x02).Bytes);
            }

            public AsnType ReadValue()
            {
                byte tag;
                var bytes = Read(out tag).Bytes;
                switch (tag)
                {
                    case 0x02:
                        return new AsnType(tag, Signed(bytes).ToString());
                    case SnmpConstants.SMI_STRING:
                        return new OctetString(bytes);
                    case 0x06:
                        return new Oid(DecodeOid(bytes));
                    case 0x40:
                        return new IpAddress(new IPAddress(bytes));
                    case 0x41:
                    case 0x42:
                    case 0x46:
                        return new AsnType(tag, Unsigned(bytes).ToString());
                    case SnmpConstants.SMI_TIMETICKS:
                        return new TimeTicks((uint)Unsigned(bytes));
                    case 0x80:
                        return new AsnType(tag, "noSuchObject");
                    case 0x81:
                        return new AsnType(tag, "noSuchInstance");
                    case 0x82:
                        return new AsnType(tag, "endOfMibView");
                    default:
                        return new AsnType(tag, new OctetString(bytes).ToString());
                }
            }

            private static long Signed(byte[] bytes)
            {
                long value = bytes.Length > 0 && bytes[0] >= 0x80 ? -1 : 0;
                foreach (var b in bytes)
                {
                    value = (value << 8) | b;
                }
                return value;
            }

            private static ulong Unsigned(byte[] bytes)
            {
                ulong value = 0;
                foreach (var b in bytes)
                {
                    value = (value << 8) | b;
                }
                return value;
            }
        }
    }
}
