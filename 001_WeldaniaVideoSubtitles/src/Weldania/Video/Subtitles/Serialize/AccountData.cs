using System.Collections.Generic;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// The server's list of an account's videos.
    /// </summary>
    [ProtoContract]
    public class AccountData
    {
        [ProtoMember(1)]
        public List<VideoData> Videos { get; set; }
    }
}
