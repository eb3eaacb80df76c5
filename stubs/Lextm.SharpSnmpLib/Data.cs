// Stand-in written for this project, replacing the Lextm.SharpSnmpLib library that no registry here serves.
// SNMP v1 data types with their BER encodings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    public enum VersionCode { V1 = 0, V2 = 1, V3 = 3 }

    public interface ISnmpData
    {
        /// <summary>Full BER TLV encoding.</summary>
        byte[] ToBytes();
    }

    public sealed class Integer32 : ISnmpData
    {
        private readonly int _value;
        public Integer32(int value) { _value = value; }
        public int ToInt32() => _value;
        public byte[] ToBytes() => Ber.Tlv(Ber.Integer, Ber.Signed(_value));
        public override string ToString() => _value.ToString();
    }

    public sealed class OctetString : ISnmpData
    {
        private readonly byte[] _raw;
        public OctetString(string text) { _raw = Encoding.Latin1.GetBytes(text ?? string.Empty); }
        public OctetString(byte[] raw) { _raw = (byte[])(raw ?? new byte[0]).Clone(); }
        public byte[] GetRaw() => (byte[])_raw.Clone();
        public byte[] ToBytes() => Ber.Tlv(Ber.OctetString, _raw);
        /// <summary>The bytes as Latin-1 text: every byte maps to one char, so the text gives the same bytes back.</summary>
        public override string ToString() => Encoding.Latin1.GetString(_raw);
    }

    public sealed class TimeTicks : ISnmpData
    {
        private readonly uint _value;
        public TimeTicks(uint value) { _value = value; }
        public uint ToUInt32() => _value;
        /// <summary>One tick is 1/100 s.</summary>
        public TimeSpan ToTimeSpan() => TimeSpan.FromMilliseconds(_value * 10.0);
        public byte[] ToBytes() => Ber.Tlv(Ber.TimeTicks, Ber.Unsigned(_value));
        public override string ToString() => _value.ToString();
    }

    public sealed class Null : ISnmpData
    {
        public byte[] ToBytes() => new byte[] { Ber.Null, 0 };
        public override string ToString() => "Null";
    }

    /// <summary>A value of a type this library does not model (Counter32, Gauge32, IpAddress...), kept as it came.</summary>
    public sealed class RawData : ISnmpData
    {
        public RawData(byte tag, byte[] content) { Tag = tag; Content = content; }
        public byte Tag { get; }
        public byte[] Content { get; }
        public byte[] ToBytes() => Ber.Tlv(Tag, Content);
        /// <summary>
        /// For tags 0x41 and 0x42 the content is read as an unsigned big-endian number, so the text
        /// is the count the real library's Counter32 and Gauge32 classes print; any other tag
        /// prints as tag and hex.
        /// </summary>
        public override string ToString() => Tag == 0x41 || Tag == 0x42
            ? Content.Aggregate(0UL, (v, b) => (v << 8) | b).ToString()
            : $"0x{Tag:X2}:{Convert.ToHexString(Content)}";
    }

    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>, IComparable<ObjectIdentifier>
    {
        private readonly uint[] _arcs;

        public ObjectIdentifier(string dotted)
        {
            if (string.IsNullOrWhiteSpace(dotted)) throw new ArgumentException("empty OID", nameof(dotted));
            _arcs = dotted.Trim().TrimStart('.').Split('.').Select(uint.Parse).ToArray();
            if (_arcs.Length < 2 || _arcs[0] > 2 || (_arcs[0] < 2 && _arcs[1] >= 40))
                throw new ArgumentException($"invalid OID '{dotted}'", nameof(dotted));
        }

        public ObjectIdentifier(uint[] arcs) { _arcs = (uint[])arcs.Clone(); }

        public uint[] ToNumerical() => (uint[])_arcs.Clone();

        public byte[] ToBytes()
        {
            var content = new List<byte>();
            Ber.AddBase128(content, _arcs[0] * 40 + _arcs[1]);
            for (var i = 2; i < _arcs.Length; i++) Ber.AddBase128(content, _arcs[i]);
            return Ber.Tlv(Ber.Oid, content.ToArray());
        }

        /// <summary>Lexicographic order, numeric arc by arc (the GetNext order).</summary>
        public int CompareTo(ObjectIdentifier other)
        {
            if (other is null) return 1;
            for (var i = 0; i < Math.Min(_arcs.Length, other._arcs.Length); i++)
                if (_arcs[i] != other._arcs[i]) return _arcs[i].CompareTo(other._arcs[i]);
            return _arcs.Length.CompareTo(other._arcs.Length);
        }

        public bool Equals(ObjectIdentifier other) => other is not null && _arcs.SequenceEqual(other._arcs);
        public override bool Equals(object obj) => Equals(obj as ObjectIdentifier);
        public override int GetHashCode() => _arcs.Aggregate(17, (h, a) => h * 31 + (int)a);
        public override string ToString() => string.Join(".", _arcs);
    }

    public sealed class Variable
    {
        public Variable(ObjectIdentifier id) : this(id, new Null()) { }
        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Data = data ?? new Null();
        }
        public ObjectIdentifier Id { get; }
        public ISnmpData Data { get; }
        public override string ToString() => $"{Id}={Data}";
    }
}
