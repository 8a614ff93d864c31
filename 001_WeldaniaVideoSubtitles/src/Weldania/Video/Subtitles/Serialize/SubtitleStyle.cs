using System;
using System.Collections.Generic;
using System.Drawing;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// How subtitle text is drawn on the video. Colours are Color.ToArgb() values, margins are
    /// pixels of the video frame. The constructor gives a new Id and the default look; a stored
    /// style is read without it, so every stored value, zero included, comes back as saved.
    /// </summary>
    [ProtoContract(SkipConstructor = true)]
    public class SubtitleStyle
    {
        public SubtitleStyle()
        {
            Id = Guid.NewGuid().ToString().ToLower().Replace("-", "");
            FontName = "Microsoft YaHei";
            FontSize = 24;
            FontColor = Color.White.ToArgb();
            BorderColor = Color.Black.ToArgb();
            BorderThickness = 2;
            FontAlign = "Center";
            MarginLeft = MarginRight = MarginTop = MarginBottom = 10;
        }

        public static SubtitleStyle DefaultStyle { get; } = new SubtitleStyle() { Title = "默认样式" };

        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public string Title { get; set; }

        [ProtoMember(3)]
        public string FontName { get; set; }

        [ProtoMember(4)]
        public int FontSize { get; set; }

        [ProtoMember(5)]
        public int FontColor { get; set; }

        [ProtoMember(6)]
        public int BorderColor { get; set; }

        [ProtoMember(7)]
        public int BorderThickness { get; set; }

        /// <summary>
        /// "Left", "Center" or "Right".
        /// </summary>
        [ProtoMember(8)]
        public string FontAlign { get; set; }

        [ProtoMember(9)]
        public int MarginLeft { get; set; }

        [ProtoMember(10)]
        public int MarginRight { get; set; }

        [ProtoMember(11)]
        public int MarginTop { get; set; }

        [ProtoMember(12)]
        public int MarginBottom { get; set; }

        public SubtitleStyle Clone()
        {
            return (SubtitleStyle)MemberwiseClone();
        }

        /// <summary>
        /// The part of a width x height frame inside the margins, where the text goes.
        /// </summary>
        public Rectangle GetSafeRegion(int width, int height)
        {
            return new Rectangle(MarginLeft, MarginTop, width - MarginLeft - MarginRight, height - MarginTop - MarginBottom);
        }
    }

    /// <summary>
    /// The account's style library.
    /// </summary>
    [ProtoContract]
    public class SubStyleSet
    {
        [ProtoMember(1)]
        public List<SubtitleStyle> Styles { get; set; }
    }
}
