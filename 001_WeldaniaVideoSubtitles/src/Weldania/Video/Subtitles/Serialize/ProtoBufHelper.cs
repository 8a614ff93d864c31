using System.IO;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// Protobuf encoding of the data classes, as saved to the project files and sent to the server.
    /// </summary>
    public static class ProtoBufHelper
    {
        public static byte[] Serialize<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static T DeSerialize<T>(byte[] data)
        {
            if (data == null) return default(T);
            using (MemoryStream ms = new MemoryStream(data))
            {
                return Serializer.Deserialize<T>(ms);
            }
        }
    }
}
