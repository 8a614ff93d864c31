/*
 * Holds one timed overlay comment: its text, creation time, entry point in the video and the box
 * that layout assigns, with instances ordered by entry time.
 */
using System;


namespace Weldania.Video.Subtitles.WinFormUI
{
    public class Barrage : IComparable<Barrage>
    {
        public string Content { get; set; }
        public DateTime CreateTime { get; set; }

        public float X { get; set; }

        public float Y { get; set; }
        /// <summary>
        /// 宽
        /// </summary>
        public float Width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// 视频的进入时间点
        /// </summary>
        public float EnterTime { get; set; }

        /// <summary>
        /// A null other throws; equal entry times compare as 0.
        /// </summary>
        public int CompareTo(Barrage other)
        {
            return this.EnterTime.CompareTo(other.EnterTime);
        }
    }
}
