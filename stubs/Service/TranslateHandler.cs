// Stands in for the plain-http translation engines: yeekit (ZYTranslateSession, POST
// dotranslate.php with from, to, app_kid, app_key, text) and Youdao (YDTranslateSession, GET
// openapi.do?...&q=), in their reply shapes. No package here translates, so this is a plain
// stand-in, not a translator: the words of a small list of common words are put into the other
// language (English words one by one, Chinese by the longest listed word), the rest is left as it
// came; a text with no listed word comes back marked "[zh] " or "[en] ".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace StandInService
{
    public class TranslateHandler : Handler
    {
        static readonly string[] Words =
        {
            "hello", "你好", "world", "世界", "good", "好", "morning", "早上", "night", "晚上", "thank", "谢谢", "thanks", "谢谢",
            "you", "你", "i", "我", "we", "我们", "he", "他", "she", "她", "it", "它", "they", "他们", "is", "是", "are", "是",
            "yes", "是的", "no", "不", "not", "不", "this", "这", "that", "那", "what", "什么", "where", "哪里", "one", "一",
            "two", "二", "three", "三", "four", "四", "five", "五", "love", "爱", "go", "去", "come", "来", "see", "看",
            "open", "打开", "door", "门", "please", "请", "friend", "朋友", "time", "时间", "today", "今天", "very", "很",
            "much", "多", "test", "测试", "and", "和", "gun", "枪", "drop", "放下", "end", "结束",
        };

        public override IEnumerable<string> Urls
        {
            get { return new[] { "http://api.yeekit.com/dotranslate.php", "http://fanyi.youdao.com/openapi.do" }; }
        }

        public override Reply Answer(Request req)
        {
            if (req.Url.Host == "fanyi.youdao.com")
            {
                string q = req.Query["q"] ?? string.Empty;
                return Json("{\"errorCode\":0,\"query\":\"" + HttpUtility.JavaScriptStringEncode(q) + "\",\"translation\":[\""
                    + HttpUtility.JavaScriptStringEncode(Translate(q, IsChinese(q) ? "en" : "zh")) + "\"]}");
            }
            string text = req.Form["text"] ?? string.Empty;
            return Json("{\"translation\":[{\"translated\":[{\"text\":\"" + HttpUtility.JavaScriptStringEncode(Translate(text, req.Form["to"])) + "\"}]}]}");
        }

        static Reply Json(string json)
        {
            return new Reply { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json) };
        }

        static bool IsChinese(string text)
        {
            return text.Any(c => c >= 0x4e00 && c <= 0x9fff);
        }

        /// <summary>
        /// The text with its listed words put into the language "to" ("en", else Chinese), the
        /// pieces joined by spaces.
        /// </summary>
        public static string Translate(string text, string to)
        {
            bool toEnglish = to == "en";
            int known = 0;
            List<string> parts = new List<string>();
            if (!toEnglish)
            {
                foreach (string word in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int i = Array.IndexOf(Words, word.Trim(',', '.', '!', '?', ';').ToLowerInvariant());
                    if (i >= 0 && i % 2 == 0) known++;
                    parts.Add(i >= 0 && i % 2 == 0 ? Words[i + 1] : word);
                }
            }
            else
            {
                string rest = string.Empty;
                for (int at = 0; at < text.Length;)
                {
                    int best = -1;
                    for (int i = 1; i < Words.Length; i += 2)
                        if (Words[i].Length > 0 && string.CompareOrdinal(text, at, Words[i], 0, Words[i].Length) == 0 && (best < 0 || Words[i].Length > Words[best].Length)) best = i;
                    if (best < 0)
                    {
                        rest += text[at++];
                        continue;
                    }
                    known++;
                    parts.Add(rest.Trim());
                    parts.Add(Words[best - 1]);
                    rest = string.Empty;
                    at += Words[best].Length;
                }
                parts.Add(rest.Trim());
            }
            return known == 0 ? "[" + (toEnglish ? "en" : "zh") + "] " + text : string.Join(" ", parts.Where(p => p.Length > 0));
        }
    }
}
