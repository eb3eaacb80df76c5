// Stand-in written for this project, replacing the Lextm.SharpSnmpLib library that no registry here serves.
// BER codec and the SNMP v1 message: SEQUENCE { version, community, PDU { request-id, error-status, error-index, varbinds } }.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lextm.SharpSnmpLib
{
    public enum PduType : byte { GetRequest = 0xA0, GetNextRequest = 0xA1, GetResponse = 0xA2, SetRequest = 0xA3 }

    public sealed class SnmpMessage
    {
        public VersionCode Version { get; set; } = VersionCode.V1;
        public OctetString Community { get; set; } = new OctetString("public");
        public PduType Type { get; set; }
        public int RequestId { get; set; }
        public int ErrorStatus { get; set; }
        public int ErrorIndex { get; set; }
        public IList<Variable> Variables { get; set; } = new List<Variable>();

        public byte[] ToBytes()
        {
            var bindings = Variables.Select(v => Ber.Tlv(Ber.Sequence, Ber.Concat(v.Id.ToBytes(), v.Data.ToBytes())));
            var pdu = Ber.Tlv((byte)Type, Ber.Concat(new Integer32(RequestId).ToBytes(), new Integer32(ErrorStatus).ToBytes(),
                new Integer32(ErrorIndex).ToBytes(), Ber.Tlv(Ber.Sequence, Ber.Concat(bindings.ToArray()))));
            return Ber.Tlv(Ber.Sequence, Ber.Concat(new Integer32((int)Version).ToBytes(), Community.ToBytes(), pdu));
        }

        /// <summary>Decodes a message; throws <see cref="InvalidDataException"/> when the bytes are not one.</summary>
        public static SnmpMessage Parse(byte[] buffer, int length)
        {
            var b = buffer.Take(length).ToArray();
            var pos = 0;
            Expect(Ber.Sequence, Ber.Next(b, ref pos, out var start, out _));
            pos = start;
            var message = new SnmpMessage
            {
                Version = (VersionCode)ReadInt(b, ref pos),
                Community = Ber.Read(b, ref pos) as OctetString ?? throw new InvalidDataException("community is not an OCTET STRING"),
            };
            message.Type = (PduType)Ber.Next(b, ref pos, out start, out _);
            pos = start;
            message.RequestId = ReadInt(b, ref pos);
            message.ErrorStatus = ReadInt(b, ref pos);
            message.ErrorIndex = ReadInt(b, ref pos);
            Expect(Ber.Sequence, Ber.Next(b, ref pos, out start, out var len));
            for (pos = start; pos < start + len;)
            {
                Expect(Ber.Sequence, Ber.Next(b, ref pos, out var vStart, out _));
                var next = pos;
                pos = vStart;
                var id = Ber.Read(b, ref pos) as ObjectIdentifier ?? throw new InvalidDataException("variable name is not an OID");
                message.Variables.Add(new Variable(id, Ber.Read(b, ref pos)));
                pos = next;
            }
            return message;
        }

        private static int ReadInt(byte[] b, ref int pos)
            => Ber.Read(b, ref pos) is Integer32 i ? i.ToInt32() : throw new InvalidDataException("INTEGER expected");

        private static void Expect(byte expected, byte tag)
        {
            if (tag != expected) throw new InvalidDataException($"tag 0x{expected:X2} expected, found 0x{tag:X2}");
        }
    }

    public static class Ber
    {
        public const byte Integer = 0x02, OctetString = 0x04, Null = 0x05, Oid = 0x06, Sequence = 0x30, TimeTicks = 0x43;

        public static byte[] Tlv(byte tag, byte[] content)
        {
            var n = content.Length;
            var header = n < 0x80 ? new[] { tag, (byte)n }
                : n < 0x100 ? new[] { tag, (byte)0x81, (byte)n }
                : n < 0x10000 ? new[] { tag, (byte)0x82, (byte)(n >> 8), (byte)n }
                : new[] { tag, (byte)0x83, (byte)(n >> 16), (byte)(n >> 8), (byte)n };
            return Concat(header, content);
        }

        public static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>Shortest two's complement big-endian bytes.</summary>
        public static byte[] Signed(long value)
        {
            var bytes = new List<byte>();
            do { bytes.Insert(0, (byte)value); value >>= 8; }
            while (!((value == 0 && bytes[0] < 0x80) || (value == -1 && bytes[0] >= 0x80)));
            return bytes.ToArray();
        }

        public static byte[] Unsigned(uint value) => Signed(value);

        public static void AddBase128(List<byte> to, uint value)
        {
            var at = to.Count;
            to.Add((byte)(value & 0x7F));
            while ((value >>= 7) != 0) to.Insert(at, (byte)(0x80 | (value & 0x7F)));
        }

        /// <summary>Reads one TLV header at <paramref name="pos"/>, gives its content range and moves past the whole TLV.</summary>
        public static byte Next(byte[] b, ref int pos, out int start, out int length)
        {
            if (pos + 2 > b.Length) throw new InvalidDataException("truncated");
            var tag = b[pos++];
            length = b[pos++];
            if (length == 0x80) throw new InvalidDataException("indefinite length");
            if (length > 0x80)
            {
                var count = length & 0x7F;
                if (count > 3 || pos + count > b.Length) throw new InvalidDataException("bad length");
                for (length = 0; count > 0; count--) length = (length << 8) | b[pos++];
            }
            if (pos + length > b.Length) throw new InvalidDataException("truncated");
            start = pos;
            pos += length;
            return tag;
        }

        /// <summary>Reads one value: INTEGER, OCTET STRING, NULL, OID, TimeTicks; other types as <see cref="RawData"/>.</summary>
        public static ISnmpData Read(byte[] b, ref int pos)
        {
            var tag = Next(b, ref pos, out var start, out var length);
            var c = new ArraySegment<byte>(b, start, length).ToArray();
            switch (tag)
            {
                case Integer:
                    if (length == 0) throw new InvalidDataException("empty INTEGER");
                    return new Integer32((int)c.Aggregate(c[0] >= 0x80 ? -1L : 0L, (v, x) => (v << 8) | x));
                case OctetString: return new OctetString(c);
                case Null: return new Null();
                case TimeTicks: return new TimeTicks((uint)c.Aggregate(0UL, (v, x) => (v << 8) | x));
                case Oid:
                    var arcs = new List<uint>();
                    ulong arc = 0;
                    foreach (var x in c)
                    {
                        arc = (arc << 7) | (uint)(x & 0x7F);
                        if (x >= 0x80) continue;
                        if (arcs.Count == 0) arcs.AddRange(arc < 80 ? new[] { (uint)arc / 40, (uint)arc % 40 } : new[] { 2u, (uint)arc - 80 });
                        else arcs.Add((uint)arc);
                        arc = 0;
                    }
                    if (arcs.Count == 0) throw new InvalidDataException("empty OID");
                    return new ObjectIdentifier(arcs.ToArray());
                // Counter32, Gauge32, IpAddress, Counter64 and every other unlisted tag come back
                // as RawData in this stub, whereas the real library decodes each of them to its
                // own typed class.
                default: return new RawData(tag, c);
            }
        }
    }
}
