using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Utility
{
    public static class ObjectSerializer
    {
        /// <summary>
        /// Serializes a C# object into a byte array using the BinaryFormatter.
        /// </summary>
        /// <param name="ToSerialize">The object to serialize.</param>
        public static byte[] Serialize(object ToSerialize)
        {
            // Null input gives null rather than an empty array.
            if (ToSerialize == null) return null;

            BinaryFormatter Formatter = new BinaryFormatter();
            using (MemoryStream RawDataStream = new MemoryStream())
            {
                Formatter.Serialize(RawDataStream, ToSerialize);
                // ToArray copies only the bytes written, not the stream's spare buffer capacity.
                return RawDataStream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes a byte array into an object using the BinaryFormatter.
        /// </summary>
        /// <param name="ToDeserialize">The byte[] to deserialize.</param>
        public static object Deserialize(byte[] ToDeserialize)
        {
            // Unlike Serialize, null is not passed through: a null array makes the MemoryStream
            // constructor throw.
            using (MemoryStream RawDataStream = new MemoryStream(ToDeserialize))
                return new BinaryFormatter().Deserialize(RawDataStream);
        }
    }
}
