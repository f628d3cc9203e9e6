// Replacement for the SnmpSharpNet library (not served by any package registry here): the SNMP
// value types that PrinterSnmpHelper uses, written from its callers and from RFC 1155/1902.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace SnmpSharpNet
{
    /// <summary>
    /// BER tags of the SMI types.
    /// </summary>
    public static class SnmpConstants
    {
        public const byte SMI_STRING = 0x04;
        public const byte SMI_TIMETICKS = 0x43;
    }

    /// <summary>
    /// A value read from an agent: its BER tag and its text. Numbers print as decimals.
    /// </summary>
    public class AsnType
    {
        private readonly string _text;

        internal AsnType(byte type, string text)
        {
            Type = type;
            _text = text;
        }

        public byte Type { get; private set; }

        public override string ToString()
        {
            return _text;
        }
    }

    public class OctetString : AsnType
    {
        private readonly byte[] _data;

        public OctetString(string value)
            : this(Encoding.UTF8.GetBytes(value))
        {
        }

        internal OctetString(byte[] data)
            : base(SnmpConstants.SMI_STRING, null)
        {
            _data = data;
        }

        internal byte[] Data
        {
            get { return _data; }
        }

        /// <summary>
        /// True when a byte is not printable ASCII; ToString then gives the hex form.
        /// </summary>
        public bool IsHex
        {
            get { return _data.Any(b => b < 0x20 || b > 0x7E); }
        }

        /// <summary>
        /// Two upper-case hex digits a byte, separated by spaces, as "01 15 41 42".
        /// </summary>
        public string ToHexString()
        {
            return string.Join(" ", _data.Select(b => b.ToString("X2")));
        }

        public override string ToString()
        {
            return IsHex ? ToHexString() : Encoding.ASCII.GetString(_data);
        }
    }

    public class TimeTicks : AsnType
    {
        private readonly uint _ticks;

        internal TimeTicks(uint ticks)
            : base(SnmpConstants.SMI_TIMETICKS, ticks.ToString())
        {
            _ticks = ticks;
        }

        /// <summary>
        /// A tick is a hundredth of a second.
        /// </summary>
        public long Milliseconds
        {
            get { return _ticks * 10L; }
        }
    }

    public class IpAddress : AsnType
    {
        public IpAddress(string value)
            : this(IPAddress.Parse(value))
        {
        }

        internal IpAddress(IPAddress address)
            : base(0x40, address.ToString())
        {
            Address = address;
        }

        internal IPAddress Address { get; private set; }
    }

    public class Oid : AsnType, ICloneable
    {
        private readonly uint[] _parts;

        public Oid(string value)
            : this(value.Trim().TrimStart('.').Split('.').Select(uint.Parse).ToArray())
        {
        }

        internal Oid(uint[] parts)
            : base(0x06, string.Join(".", parts))
        {
            _parts = parts;
        }

        internal uint[] Parts
        {
            get { return _parts; }
        }

        public object Clone()
        {
            return new Oid((uint[])_parts.Clone());
        }

        /// <summary>
        /// True when the other OID lies below this one.
        /// </summary>
        public bool IsRootOf(Oid leaf)
        {
            return leaf._parts.Length > _parts.Length && _parts.SequenceEqual(leaf._parts.Take(_parts.Length));
        }

        public override bool Equals(object obj)
        {
            var other = obj as Oid;
            return other != null && _parts.SequenceEqual(other._parts);
        }

        public override int GetHashCode()
        {
            return _parts.Aggregate(17, (hash, part) => hash * 31 + (int)part);
        }
    }

    /// <summary>
    /// A variable binding: an OID and its value.
    /// </summary>
    public class Vb
    {
        internal Vb(Oid oid, AsnType value)
        {
            Oid = oid;
            Value = value;
        }

        public Oid Oid { get; private set; }
        public AsnType Value { get; private set; }
    }

    public class VbCollection : IEnumerable<Vb>
    {
        private readonly List<Vb> _list = new List<Vb>();

        public int Count
        {
            get { return _list.Count; }
        }

        public Vb this[int index]
        {
            get { return _list[index]; }
        }

        /// <summary>
        /// Adds the OID with a Null value, as a request carries it.
        /// </summary>
        public void Add(Oid oid)
        {
            _list.Add(new Vb(oid, new AsnType(0x05, "Null")));
        }

        public void Add(string oid)
        {
            Add(new Oid(oid));
        }

        internal void Add(Vb vb)
        {
            _list.Add(vb);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public IEnumerator<Vb> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
