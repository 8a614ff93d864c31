using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    public enum TeamVideoStatus
    {
        New = 0
    }

    /// <summary>
    /// A member's answer to a segment invitation: 0 pending, 1 approved, -1 rejected.
    /// </summary>
    public enum TeamSegmentMemberStatus
    {
        Rejected = -1,
        Pending = 0,
        Approved = 1
    }

    /// <summary>
    /// States past approval (1) of a member's work on a segment, shown in the merge preview.
    /// </summary>
    public enum SegmentMemberStatus_Enum
    {
        Finished = 2,
        Rejected = 3
    }

    [ProtoContract]
    public class SegmentMemberData
    {
        [ProtoMember(1)]
        public string Account { get; set; }

        [ProtoMember(2)]
        public int Status { get; set; }
    }

    /// <summary>
    /// A time range of a team task and the members invited to translate it.
    /// </summary>
    [ProtoContract]
    public class SegmentData
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public double Start { get; set; }

        [ProtoMember(3)]
        public double End { get; set; }

        [ProtoMember(4)]
        public List<SegmentMemberData> Members { get; set; }
    }

    /// <summary>
    /// A team translation task: the video, its languages and its segments with their members.
    /// </summary>
    [ProtoContract]
    public class TeamVideoData
    {
        [ProtoMember(1)]
        public string VideoId { get; set; }

        [ProtoMember(2)]
        public string Title { get; set; }

        [ProtoMember(3)]
        public string VideoPath { get; set; }

        [ProtoMember(4)]
        public string VideoFileName { get; set; }

        [ProtoMember(5)]
        public string FileHash { get; set; }

        [ProtoMember(6)]
        public string AudioHash { get; set; }

        [ProtoMember(7)]
        public string LangFrom { get; set; }

        [ProtoMember(8)]
        public string LangTo { get; set; }

        [ProtoMember(9)]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// The account that created the task.
        /// </summary>
        [ProtoMember(10)]
        public string Account { get; set; }

        [ProtoMember(11)]
        public bool IsOnlineVideo { get; set; }

        [ProtoMember(12)]
        public int Status { get; set; }

        [ProtoMember(13)]
        public int Finished { get; set; }

        [ProtoMember(14)]
        public List<SegmentData> Segments { get; set; }

        private IEnumerable<SegmentMemberData> MembersOf(string account)
        {
            if (Segments == null) yield break;
            foreach (SegmentData seg in Segments)
            {
                if (seg.Members == null) continue;
                foreach (SegmentMemberData m in seg.Members)
                {
                    if (m.Account == account) yield return m;
                }
            }
        }

        /// <summary>
        /// Whether the account was invited to any segment, whatever its answer.
        /// </summary>
        public bool ContainMember(string account)
        {
            foreach (SegmentMemberData m in MembersOf(account)) return true;
            return false;
        }

        /// <summary>
        /// Whether the account has an invitation it has not answered yet.
        /// </summary>
        public bool ContainMemberInvitePending(string account)
        {
            foreach (SegmentMemberData m in MembersOf(account))
            {
                if (m.Status == (int)TeamSegmentMemberStatus.Pending) return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the account has an invitation it has not rejected.
        /// </summary>
        public bool ContainMemberWithoutFullRejected(string account)
        {
            foreach (SegmentMemberData m in MembersOf(account))
            {
                if (m.Status != (int)TeamSegmentMemberStatus.Rejected) return true;
            }
            return false;
        }

        /// <summary>
        /// Gives every invitation of the account the status, as the server's acceptAll/rejectAll do.
        /// </summary>
        public void SetMatchedSegmentsStatus(string account, int status)
        {
            foreach (SegmentMemberData m in MembersOf(account)) m.Status = status;
        }

        /// <summary>
        /// A private project of the account for this task, editable only in the segments it approved.
        /// </summary>
        public VideoData ToEditVideoData(string account)
        {
            VideoData v = new VideoData();
            v.VideoId = VideoId;
            v.Title = Title;
            v.VideoPath = VideoPath;
            v.VideoFileName = VideoFileName;
            v.FileHash = FileHash;
            v.AudioHash = AudioHash;
            v.LangFrom = LangFrom;
            v.LangTo = LangTo;
            v.CreatedAt = CreatedAt;
            v.IsOnlineVideo = IsOnlineVideo;
            v.Finished = Finished;
            v.Account = account;
            v.IsTeamWork = true;
            v.EditableClips = new List<SegmentData>();
            if (Segments != null)
            {
                foreach (SegmentData seg in Segments)
                {
                    if (seg.Members == null) continue;
                    if (seg.Members.Exists(m => m.Account == account && m.Status == (int)TeamSegmentMemberStatus.Approved))
                    {
                        v.EditableClips.Add(new SegmentData { Id = seg.Id, Start = seg.Start, End = seg.End });
                    }
                }
            }
            return v;
        }

        public TeamWorkMessage ToMessage()
        {
            TeamWorkMessage msg = new TeamWorkMessage();
            msg.VideoId = VideoId;
            msg.Title = Title;
            msg.Account = Account;
            msg.Time = CreatedAt;
            msg.Finished = Finished;
            return msg;
        }
    }
}
