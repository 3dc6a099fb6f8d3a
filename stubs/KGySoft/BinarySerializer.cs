// Stand-in for KGySoft.CoreLibraries' KGySoft.Serialization.Binary.BinarySerializer (not served):
// only the members 016_QuareTro calls, handing on to .NET's own BinaryFormatter.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace KGySoft.Serialization.Binary
{
    [Flags]
    public enum BinarySerializationOptions
    {
        None = 0,
        ForceRecursiveSerializationOfSupportedTypes = 1 << 0,
        RecursiveSerializationAsFallback = 1 << 1,
        TryUseSurrogateSelectorForAnyType = 1 << 2,
    }

    public static class BinarySerializer
    {
        /// <summary>
        /// Serializes <paramref name="data"/> to a byte array. The options only tune KGySoft's own
        /// format; the BinaryFormatter handles every [Serializable] graph the callers pass.
        /// </summary>
        public static byte[] Serialize(object data, BinarySerializationOptions options = BinarySerializationOptions.None)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, data);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Deserializes an object of type <typeparamref name="T"/> from <paramref name="rawData"/> starting at <paramref name="offset"/>.
        /// </summary>
        public static T Deserialize<T>(byte[] rawData, int offset = 0, BinarySerializationOptions options = BinarySerializationOptions.None)
        {
            using (MemoryStream stream = new MemoryStream(rawData, offset, rawData.Length - offset))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
