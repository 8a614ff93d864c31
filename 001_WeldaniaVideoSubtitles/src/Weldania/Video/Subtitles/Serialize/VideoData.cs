using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// A video's project: its file, languages, subtitles and style. Saved as protobuf to
    /// data/&lt;account&gt;/&lt;VideoId&gt;.dat and sent to the server the same way.
    /// </summary>
    [ProtoContract]
    public class VideoData
    {
        public VideoData()
        {
            Subtitles = new List<SubtitleData>();
        }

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

        [ProtoMember(10)]
        public string Account { get; set; }

        [ProtoMember(11)]
        public bool IsOnlineVideo { get; set; }

        [ProtoMember(12)]
        public bool HasHardSub { get; set; }

        [ProtoMember(13)]
        public bool IsTeamWork { get; set; }

        [ProtoMember(14)]
        public bool IsTeamReview { get; set; }

        /// <summary>
        /// 1 when the team task has ended.
        /// </summary>
        [ProtoMember(15)]
        public int Finished { get; set; }

        [ProtoMember(16)]
        public int Version { get; set; }

        [ProtoMember(17)]
        public List<SubtitleData> Subtitles { get; set; }

        [ProtoMember(18)]
        public SubtitleStyle SubStyle { get; set; }

        /// <summary>
        /// The time ranges this account may edit (team work); null or empty means the whole video.
        /// </summary>
        [ProtoMember(19)]
        public List<SegmentData> EditableClips { get; set; }

        /// <summary>
        /// Set when the automatic subtitles of the player cover the whole video.
        /// </summary>
        [ProtoMember(20)]
        public bool SubtitlesFinished { get; set; }

        public void Add(SubtitleData sub)
        {
            if (Subtitles == null) Subtitles = new List<SubtitleData>();
            Subtitles.Add(sub);
        }

        public void Remove(string id)
        {
            SubtitleData sub = Find(id);
            if (sub != null) Subtitles.Remove(sub);
        }

        public SubtitleData Find(string id)
        {
            if (Subtitles == null) return null;
            return Subtitles.Find(s => s.Id == id);
        }

        /// <summary>
        /// The subtitle shown at the given time, ends included.
        /// </summary>
        public SubtitleData Find(double time)
        {
            if (Subtitles == null) return null;
            return Subtitles.Find(s => s.Start <= time && s.End >= time);
        }

        public void Sort()
        {
            if (Subtitles != null) Subtitles.Sort((a, b) => a.Start.CompareTo(b.Start));
        }

        public void Clear()
        {
            if (Subtitles != null) Subtitles.Clear();
        }

        private SegmentData FindClip(double t)
        {
            return EditableClips.Find(c => c.Start <= t && c.End >= t);
        }

        public bool IsTimeEditable(double t)
        {
            if (EditableClips == null || EditableClips.Count == 0) return true;
            return FindClip(t) != null;
        }

        /// <summary>
        /// Narrows the range [l, end] around t to the editable clip holding t, giving the result in
        /// l and r; both are -1 when t lies in no clip. Without clips l is kept and r is end.
        /// </summary>
        public void GetStartEnd(double t, double end, ref double l, ref double r)
        {
            r = end;
            if (EditableClips == null || EditableClips.Count == 0) return;
            SegmentData clip = FindClip(t);
            if (clip == null)
            {
                l = r = -1;
                return;
            }
            l = Math.Max(l, clip.Start);
            r = Math.Min(end, clip.End);
        }

        /// <summary>
        /// The editable clip holding t, or -1 for both when there is none (or no clips at all).
        /// </summary>
        public void GetItemStartEnd(double t, out double l, out double r)
        {
            l = r = -1;
            if (EditableClips == null || EditableClips.Count == 0) return;
            SegmentData clip = FindClip(t);
            if (clip == null) return;
            l = clip.Start;
            r = clip.End;
        }
    }
}
