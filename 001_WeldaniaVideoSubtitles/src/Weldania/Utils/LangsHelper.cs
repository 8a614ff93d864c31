using System;
using Weldania.Video.Subtitles.WinFormUI;

namespace Weldania.Utils
{
    /// <summary>
    /// Subtitle languages by the codes VideoData.LangFrom and LangTo carry.
    /// </summary>
    public static class LangsHelper
    {
        private static readonly LangItem[] Items =
        {
            new LangItem { Key = "CN", Title = "中文" },
            new LangItem { Key = "EN", Title = "英文" },
        };

        /// <summary>
        /// Null for an unknown code; case is ignored.
        /// </summary>
        public static LangItem Find(string key)
        {
            return Array.Find(Items, item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase));
        }
    }
}
