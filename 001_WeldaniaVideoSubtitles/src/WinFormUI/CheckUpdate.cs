/*
 * Fetches a settings response from an update endpoint on a background thread, copies known keys
 * into fields, then reports through OnResponse. Run starts the worker; RunCore tries the primary
 * URL and falls back to the second when the first gives nothing. The body is split into
 * [END]-terminated records of the form [KEY]:value, and fields keep their defaults for keys not
 * sent. Readers should wait for OnResponse, since the fields are written on the worker thread.
 */
using System;
using Weldania.Extractor;
using System.Threading;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 检测更新
    /// </summary>
    public class CheckUpdate
    {
        Thread _thread;

        /// <summary>
        /// 服务器提示
        /// </summary>
        internal string ServerMsg = null;
        /// <summary>
        /// 日志上传地址
        /// </summary>
        internal string LogUrl = null;
        /// <summary>
        /// These stay null until the response carries the matching key.
        /// </summary>
        internal string GetPwdUrl = null;
        internal string SignUpUrl = null; 
        internal string SubApiUrl = null;
        internal string ZYSpeechRecogUrl = null;
        internal string ZYOCRUrl = null;

        internal string Note1 = null;
        internal string Note2 = null;
        internal string Note3 = null;
        internal string Note4 = null;
        internal string Note5 = null;

        internal string Url1 = null;
        internal string Url2 = null;
        internal string Url3 = null;
        internal string Url4 = null;
        internal string Url5 = null;

        internal string VideoLinkApiUrl = null;

        /// <summary>
        /// Engine names start with these values and are replaced only when the response sends the
        /// key.
        /// </summary>
        internal string SpeechRecogEngine = "XF";
        internal string PlayerSpeechRecogEngine = "XF";
        internal string TranslateEngine = "ZY";
        internal string OCREngine = "ZYWT";

        internal bool EnableAutoSub = true;

        internal Action<CheckUpdate> OnResponse { get; set; }
        /// <summary>
        /// A background thread does not keep the process alive; a second call starts another worker
        /// writing to the same object.
        /// </summary>
        internal void Run()
        {
            _thread = new Thread(RunCore);
            _thread.IsBackground = true;
            _thread.Start();
        }
        private void RunCore()
        { 
            // Both query strings carry AppName and the numeric version, e.g. version=20000003 for
            // 2.0.0.03.
            string url = string.Format("{0}?app={1}&version={2}", Setting.CheckUpdateUrl, Setting.AppName, Setting.VersionNumber);

            string url2 = string.Format("{0}?app={1}&version={2}", Setting.CheckUpdateUrl2, Setting.AppName, Setting.VersionNumber);

            Crawler cw = new Crawler();
            UrlContext context = new UrlContext(new Uri(url));
            context.RequestMode = RequestMode.GET;
            string result = cw.GetResponseString(new Uri(url));
            if (result != null) result = result.Trim();
            // A null, empty or whitespace-only reply from the first URL triggers the fallback; if
            // that also fails, nothing is parsed and OnResponse is not called.
            if (string.IsNullOrEmpty(result))
            {
                result = cw.GetResponseString(new Uri(url2));
                if (result != null) result = result.Trim();
                if (string.IsNullOrEmpty(result))
                    return;
            }
            string[] split = new string[] { "[END]" };
            // Records are separated by the literal [END], not by newlines, and empty pieces are
            // dropped.
            string[] lines = result.Split(split, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {              
                // Splitting at the first colon keeps colons inside values, so [SUBAPI]:a:b gives
                // key SUBAPI and value a:b; the checks need a non-empty key and at least one
                // character after the colon.
                int index = line.IndexOf(':');
                if (index > 0 && index < line.Length - 1)
                {
                    string key = line.Substring(0, index);
                    string value = line.Substring(index + 1);                    
                    // Brackets are removed but the key is not trimmed, so text such as a newline
                    // before [KEY] stops it from matching any case.
                    key = key.Replace("[","");
                    key = key.Replace("]","");
                    value = value.Trim();
                    // Unknown keys are ignored; a repeated key keeps its last value.
                    switch (key)
                    {
                        case "SPEECHRECOG":
                            this.SpeechRecogEngine = value;
                            break;
                        case "SPEECHRECOG_PLAYER":
                            PlayerSpeechRecogEngine = value;
                            break;
                        case "OCR":
                            OCREngine = value;
                            break;
                        case "TRANSLATE":
                            TranslateEngine = value;
                            break;


                        case "MSG":
                            ServerMsg = value;
                            break;
                        case "SUBAPI":
                            SubApiUrl = value;
                            break;
                        case "GETPWD":
                            GetPwdUrl = value;
                            break;
                        case "LOG":
                            LogUrl = value;
                            break;
                        case "SIGNUP":
                            SignUpUrl = value;
                            break;
                        case "ZYSPEECH":
                            ZYSpeechRecogUrl = value;
                            break;
                        case "ZYOCR":
                            ZYOCRUrl = value;
                            break;
                        case "AUTOSUB":
                            // Only OFF, in any letter case, disables it; any other value, such as
                            // on or 0, enables it.
                            EnableAutoSub = value.ToUpper() != "OFF";
                            break;
                        case "NOTE1":
                            Note1 = value;
                            break;
                        case "NOTE2":
                            Note2 = value;
                            break;
                        case "NOTE3":
                            Note3 = value;
                            break;
                        case "NOTE4":
                            Note4 = value;
                            break;
                        case "NOTE5":
                            Note5 = value;
                            break;

                        case "URL1":
                            Url1 = value;
                            break;
                        case "URL2":
                            Url2 = value;
                            break;
                        case "URL3":
                            Url3 = value;
                            break;
                        case "URL4":
                            Url4 = value;
                            break;
                        case "URL5":
                            Url5 = value;
                            break;
                        case "VIDEOLINK":
                            VideoLinkApiUrl = value;
                            break;
                    }
                }
            }
            // Runs on the worker thread, so a handler that touches UI controls has to marshal to
            // the UI thread.
            if (OnResponse != null) OnResponse(this);
        }
    }
}
