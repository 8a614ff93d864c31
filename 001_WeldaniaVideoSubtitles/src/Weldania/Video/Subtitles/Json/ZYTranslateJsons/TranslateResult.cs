using System.Collections.Generic;
using System.Linq;

namespace Weldania.Video.Subtitles.Json.ZYTranslateJsons
{
    /// <summary>
    /// Yeekit reply: {"translation":[{"translated":[{"text":"..."}]}]}.
    /// </summary>
    public class TranslateResult
    {
        public List<TranslationItem> Translation { get; set; }

        /// <summary>
        /// The translated texts of all items joined by "\n"; "" when there are none.
        /// </summary>
        public string GetTranslation()
        {
            if (Translation == null)
                return string.Empty;
            return string.Join("\n", Translation.Where(t => t.Translated != null).SelectMany(t => t.Translated).Select(t => t.Text));
        }
    }

    public class TranslationItem
    {
        public List<TranslatedText> Translated { get; set; }
    }

    public class TranslatedText
    {
        public string Text { get; set; }
    }
}
