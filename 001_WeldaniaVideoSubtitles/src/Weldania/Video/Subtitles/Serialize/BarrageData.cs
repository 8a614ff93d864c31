using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// A viewer comment shown over the video from EnterTime (seconds).
    /// </summary>
    [ProtoContract]
    public class BarrageData
    {
        [ProtoMember(1)]
        public string Content { get; set; }

        [ProtoMember(2)]
        public float EnterTime { get; set; }

        [ProtoMember(3)]
        public DateTime CreateAt { get; set; }
    }

    [ProtoContract]
    public class BarrageDataSet
    {
        [ProtoMember(1)]
        public List<BarrageData> Barrages { get; set; }
    }
}
