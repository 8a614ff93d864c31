using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// Objects placed on a video file, kept by file hash in data/objs/&lt;hash&gt;.dat.
    /// </summary>
    [ProtoContract]
    public class VideoObjList
    {
        [ProtoMember(1)]
        public List<VideoMarkData> Objs { get; set; }

        /// <summary>
        /// Null when the file has no stored objects.
        /// </summary>
        public static VideoObjList Load(string fileHash)
        {
            string path = Path.Combine(Path.Combine("data", "objs"), fileHash + ".dat");
            if (!File.Exists(path)) return null;
            return ProtoBufHelper.DeSerialize<VideoObjList>(File.ReadAllBytes(path));
        }
    }
}
