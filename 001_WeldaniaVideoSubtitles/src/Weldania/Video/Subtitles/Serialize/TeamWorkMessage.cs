using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// A team task as listed in the task list.
    /// </summary>
    [ProtoContract]
    public class TeamWorkMessage
    {
        private const int InvitePendingMask = 1;
        private const int StateChangedMask = 2;

        [ProtoMember(1)]
        public string VideoId { get; set; }

        [ProtoMember(2)]
        public string Title { get; set; }

        /// <summary>
        /// The account that created the task.
        /// </summary>
        [ProtoMember(3)]
        public string Account { get; set; }

        [ProtoMember(4)]
        public DateTime Time { get; set; }

        [ProtoMember(5)]
        public int Finished { get; set; }

        /// <summary>
        /// Whether the listing account has accepted a segment of the task.
        /// </summary>
        [ProtoMember(6)]
        public bool IsEditable { get; set; }

        /// <summary>
        /// Flags the server sets for the listing account: 1 invite pending, 2 state changed.
        /// </summary>
        [ProtoMember(7)]
        public int Mask { get; set; }

        public bool IsInvitePending
        {
            get { return (Mask & InvitePendingMask) != 0; }
        }

        public bool IsStateChanged
        {
            get { return (Mask & StateChangedMask) != 0; }
        }
    }

    [ProtoContract]
    public class TeamWorkMessageSet
    {
        [ProtoMember(1)]
        public string Account { get; set; }

        [ProtoMember(2)]
        public List<TeamWorkMessage> Messages { get; set; }
    }

    /// <summary>
    /// The member chosen for each segment when the translations of a task are merged.
    /// </summary>
    [ProtoContract]
    public class TeamWorkMergeSelectData
    {
        /// <summary>
        /// Segment id to the account whose translation is taken.
        /// </summary>
        [ProtoMember(1)]
        public Dictionary<string, string> Selects { get; set; }
    }
}
