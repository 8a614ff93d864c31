using System.Collections.Generic;

namespace Weldania.Video.Subtitles.Json.YDTranslateJsons
{
    /// <summary>
    /// Youdao openapi reply: {"errorCode":0,"query":"...","translation":["..."]}.
    /// </summary>
    public class TranslateResult
    {
        public int ErrorCode { get; set; }
        public List<string> Translation { get; set; }

        /// <summary>
        /// The translated lines joined by "\n"; "" on an error code.
        /// </summary>
        public string GetTranslation()
        {
            return ErrorCode != 0 || Translation == null ? string.Empty : string.Join("\n", Translation);
        }
    }
}
