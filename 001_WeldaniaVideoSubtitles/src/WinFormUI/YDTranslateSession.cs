/*
 * Translation engine "YD". The text is trimmed and stripped of BOM characters, then sent in a JSON
 * GET query to a fixed service URL. The translated string is returned, or an empty string on any
 * failure or for empty input.
 */
using System;
using Weldania.Extractor;
using Newtonsoft.Json;
using Weldania.Video.Subtitles.Json.YDTranslateJsons;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 有道翻译
    /// </summary>
    public class YDTranslateSession : ITranslateTaskSession
    {
        #region ITranslateTaskSession 成员

        public string GetEngineName()
        {
            return "YD";
        }

        public string Translate(string txt,string lang)
        {
            if (txt!=null)
                txt = CommonClassHelper.RemoveBOMChars(txt.Trim());
            if (String.IsNullOrEmpty(txt))
                return string.Empty;

            string result = string.Empty;
            try
            {
                Crawler crawler = new Crawler();
                // EscapeDataString percent-encodes the text so spaces and '&' cannot break the
                // query.
                string r = string.Format("http://fanyi.youdao.com/openapi.do?keyfrom={0}&key={1}&type=data&doctype=json&version=1.1&q={2}",
                    "YOUR_KEYFROM", "YOUR_API_KEY", Uri.EscapeDataString(txt));
                string resultJson = crawler.GetResponseString(new Uri(r));

                // A response that fails to parse or yields null ends in the catch block, so the
                // result stays empty.
                TranslateResult resultObj = JsonConvert.DeserializeObject<TranslateResult>(resultJson);

                result = resultObj.GetTranslation();
            }
            catch (Exception)
            {
            }
            return result;
        }
        #endregion
    }
}
