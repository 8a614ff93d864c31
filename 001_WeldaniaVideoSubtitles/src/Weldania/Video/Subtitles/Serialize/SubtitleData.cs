using System.Collections.Generic;
using System.Text;
using ProtoBuf;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// One stored subtitle: its times in seconds and one text per language key (LangFrom, LangTo).
    /// </summary>
    [ProtoContract]
    public class SubtitleData
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public double Start { get; set; }

        [ProtoMember(3)]
        public double End { get; set; }

        /// <summary>
        /// Color.ToArgb() of the editor's mask colour.
        /// </summary>
        [ProtoMember(4)]
        public int MaskColor { get; set; }

        [ProtoMember(5)]
        public List<SubtitleContentData> Contents { get; set; }

        public double Duration
        {
            get { return End - Start; }
        }

        /// <summary>
        /// The content stored under a language key, or null. Read under the lock Add takes, as the
        /// player reads a live line while its threads add to it.
        /// </summary>
        public SubtitleContentData this[string key]
        {
            get
            {
                lock (this)
                {
                    if (Contents == null) return null;
                    foreach (SubtitleContentData item in Contents)
                    {
                        if (item.Key == key) return item;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// A content whose key is already present replaces that entry's value. Live subtitles'
        /// recognition and translation threads add to the same line, one at a time.
        /// </summary>
        public void Add(SubtitleContentData content)
        {
            lock (this)
            {
                SubtitleContentData old = this[content.Key];
                if (old != null)
                {
                    old.Value = content.Value;
                    return;
                }
                if (Contents == null) Contents = new List<SubtitleContentData>();
                Contents.Add(content);
            }
        }

        /// <summary>
        /// The non-empty texts of the given languages, one per line.
        /// </summary>
        public string GetText(params string[] langs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string lang in langs)
            {
                SubtitleContentData content = this[lang];
                if (content == null || string.IsNullOrEmpty(content.Value)) continue;
                if (sb.Length > 0) sb.Append("\r\n");
                sb.Append(content.Value);
            }
            return sb.ToString();
        }
    }

    [ProtoContract]
    public class SubtitleContentData
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        /// Language code, e.g. "CN" or "EN".
        /// </summary>
        [ProtoMember(2)]
        public string Key { get; set; }

        [ProtoMember(3)]
        public string Value { get; set; }
    }
}
