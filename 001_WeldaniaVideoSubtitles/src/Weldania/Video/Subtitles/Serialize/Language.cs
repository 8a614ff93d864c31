using System.Collections.Generic;
using System.Xml.Serialization;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// The interface texts of one language, as stored in language/&lt;code&gt;/lang.xml and read
    /// by SR through XmlSerializer.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// The language code, which is also the name of the file's folder, e.g. "zh-chs".
        /// </summary>
        [XmlAttribute]
        public string Lang { get; set; }

        [XmlArrayItem("Item")]
        public List<LangItem> Items { get; set; }
    }

    /// <summary>
    /// One text of a language file: the key SR looks up and its text.
    /// </summary>
    public class LangItem
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
