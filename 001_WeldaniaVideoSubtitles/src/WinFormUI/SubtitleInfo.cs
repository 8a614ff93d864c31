using System;
using System.Drawing;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// One subtitle as the editor holds it. Setting Start, End, a text or the style to a new value
    /// raises OnChanged; Num (shown as NumString) is set by SubtitleSet.UpdateNum and raises
    /// nothing.
    /// </summary>
    public class SubtitleInfo : IComparable<SubtitleInfo>
    {
        double _start;
        double _end;
        string _textRaw;
        string _textTranslated;
        SubtitleStyle _subStyle;

        public string Id;
        public int Num;
        public byte[] Data;
        public bool IsRecognized;
        public bool IsTranslated;
        public Color MaskColor;
        public UCSubtitleBand UI;

        public delegate void ChangedEventHandler(SubtitleInfo sender, EventArgs e);
        public event ChangedEventHandler OnChanged;

        public SubtitleInfo()
        {
            Id = AccountSession.CreateGuid();
        }

        public double Start
        {
            get { return _start; }
            set { if (_start != value) { _start = value; FireChanged(); } }
        }

        public double End
        {
            get { return _end; }
            set { if (_end != value) { _end = value; FireChanged(); } }
        }

        public string TextRaw
        {
            get { return _textRaw; }
            set { if (_textRaw != value) { _textRaw = value; FireChanged(); } }
        }

        public string TextTranslated
        {
            get { return _textTranslated; }
            set { if (_textTranslated != value) { _textTranslated = value; FireChanged(); } }
        }

        public SubtitleStyle SubStyle
        {
            get { return _subStyle; }
            set { if (_subStyle != value) { _subStyle = value; FireChanged(); } }
        }

        public string NumString
        {
            get { return (Num + 1).ToString(); }
        }

        public string StartStr
        {
            get { return CommonHelper.FormatTimeToMiniSeconds(Start); }
        }

        public string EndStr
        {
            get { return CommonHelper.FormatTimeToMiniSeconds(End); }
        }

        /// <summary>
        /// mode is two flags, raw then translated: "10" gives the raw text, "01" the translation
        /// and "11" both, one per line, leaving out an empty one; "" when there is none.
        /// </summary>
        public string GetText(string mode)
        {
            bool raw = mode != null && mode.Length > 0 && mode[0] == '1';
            bool trans = mode != null && mode.Length > 1 && mode[1] == '1';
            string a = raw ? _textRaw : null;
            string b = trans ? _textTranslated : null;
            if (string.IsNullOrEmpty(a)) return b ?? "";
            if (string.IsNullOrEmpty(b)) return a;
            return a + "\n" + b;
        }

        /// <summary>
        /// Copies times, texts, style, colour and states under the same Id; Data, UI and the
        /// handlers stay behind.
        /// </summary>
        public SubtitleInfo Clone()
        {
            var c = new SubtitleInfo();
            c.Id = Id;
            c.Num = Num;
            c._start = _start;
            c._end = _end;
            c._textRaw = _textRaw;
            c._textTranslated = _textTranslated;
            c._subStyle = _subStyle;
            c.MaskColor = MaskColor;
            c.IsRecognized = IsRecognized;
            c.IsTranslated = IsTranslated;
            return c;
        }

        /// <summary>
        /// Moves both ends and raises OnChanged once.
        /// </summary>
        internal void SetTime(double start, double end)
        {
            if (_start == start && _end == end) return;
            _start = start;
            _end = end;
            FireChanged();
        }

        void FireChanged()
        {
            var h = OnChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>
        /// Orders by start time, as the timeline lists sort.
        /// </summary>
        public int CompareTo(SubtitleInfo other)
        {
            return _start.CompareTo(other._start);
        }
    }
}
