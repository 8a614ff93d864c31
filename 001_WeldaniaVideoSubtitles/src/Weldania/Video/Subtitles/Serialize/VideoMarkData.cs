using System.Collections.Generic;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// A link placed on the video at (XPos, YPos) from Start to End seconds. Type: 0 info, 1 map,
    /// 2 link, 3 buy.
    /// </summary>
    [ProtoContract]
    public class VideoMarkData
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public string VideoId { get; set; }

        [ProtoMember(3)]
        public string Account { get; set; }

        [ProtoMember(4)]
        public int Type { get; set; }

        [ProtoMember(5)]
        public float Start { get; set; }

        [ProtoMember(6)]
        public float End { get; set; }

        [ProtoMember(7)]
        public float XPos { get; set; }

        [ProtoMember(8)]
        public float YPos { get; set; }

        [ProtoMember(9)]
        public string Url { get; set; }

        [ProtoMember(10)]
        public string Text { get; set; }
    }

    [ProtoContract]
    public class VideoMarkSetData
    {
        [ProtoMember(1)]
        public List<VideoMarkData> Marks { get; set; }
    }
}
