/*
 * Translation engine "ZY". After the same trimming and BOM stripping as the YD engine, it POSTs
 * form fields with the direction, app credentials and text, encoded as UTF-8. It returns the
 * parsed translation, or an empty string on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldania.Extractor;
using Newtonsoft.Json;
using Weldania.Video.Subtitles.Json.ZYTranslateJsons;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 智译翻译
    /// </summary>
    public class ZYTranslateSession : ITranslateTaskSession
    {
        #region ITranslateTaskSession 成员

        public string GetEngineName()
        {
            return "ZY";
        }

        public string Translate(string txt, string lang)
        {
            if (txt != null)
                txt = CommonClassHelper.RemoveBOMChars(txt.Trim());
            if (String.IsNullOrEmpty(txt))
                return string.Empty;

            string from = "en";
            string to = "zh";
            // A lang of "CN", in any case, translates Chinese to English; every other value
            // translates English to Chinese. lang must not be null, since this runs outside the
            // try block.
            if (lang.ToUpper() == "CN")
            {
                from = "zh";
                to = "en";
            }

            string result = string.Empty;
            try
            {
                Uri uri = new Uri("http://api.yeekit.com/dotranslate.php");

                Crawler crawler = new Crawler();

                List<KeyValuePair<string, string>> strList = new List<KeyValuePair<string, string>>();
                strList.Add(new KeyValuePair<string, string>("from", from));
                strList.Add(new KeyValuePair<string, string>("to", to));

                strList.Add(new KeyValuePair<string, string>("app_kid", "YOUR_APP_KID"));
                strList.Add(new KeyValuePair<string, string>("app_key", "YOUR_APP_KEY"));

                strList.Add(new KeyValuePair<string, string>("text", txt));

                // Form values are encoded as UTF-8 so Chinese text survives the POST.
                string resultJson = crawler.GetPostResponseString(uri, strList, Encoding.UTF8);

                // Parse failures or a null result are caught below and leave the result empty.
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
