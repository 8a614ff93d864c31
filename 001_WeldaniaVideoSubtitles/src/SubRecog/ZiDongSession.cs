using System.Collections.Generic;
using Weldania.Video.Subtitles.WinFormUI;

namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// The default ("ZD") engine: speech goes to the speech server (ZYSession), text to the
    /// yeekit translation (ZYTranslateSession). Sessions are pooled through Get and Put.
    /// </summary>
    public class ZiDongSession : ITranslateTaskSession
    {
        /// <summary>
        /// Source-language codes: Chinese to English, English to Chinese.
        /// </summary>
        public const string STC_LANG_CHEN = "CN";
        public const string STC_LANG_ENCH = "EN";

        private static readonly List<ZiDongSession> _cache = new List<ZiDongSession>();
        private readonly ZYSession _recog = new ZYSession();
        private readonly ZYTranslateSession _translate = new ZYTranslateSession();

        /// <summary>
        /// A pooled session, or a new one when the pool is empty.
        /// </summary>
        public static ZiDongSession Get()
        {
            lock (_cache)
            {
                if (_cache.Count == 0)
                    return new ZiDongSession();
                var session = _cache[0];
                _cache.RemoveAt(0);
                return session;
            }
        }

        public static void Put(ZiDongSession session)
        {
            if (session == null)
                return;
            lock (_cache)
            {
                _cache.Add(session);
            }
        }

        public static void ClearCache()
        {
            lock (_cache)
            {
                _cache.Clear();
            }
        }

        public string GetEngineName()
        {
            return "ZD";
        }

        public string Recog(byte[] data, string lang)
        {
            return _recog.Recog(data, lang);
        }

        /// <summary>
        /// lang is the source language, "CN" (STC_LANG_CHEN) or "EN" (STC_LANG_ENCH).
        /// </summary>
        public string Translate(string txt, string lang)
        {
            return _translate.Translate(txt, lang);
        }
    }
}
