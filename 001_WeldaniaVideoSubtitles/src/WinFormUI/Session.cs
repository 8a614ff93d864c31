/*
 * Keeps one account session for the subtitle editor: it calls the account server with query-string
 * commands, holds the current VideoData, and keeps subtitle edits in step between the on-screen
 * SubtitleSet and that VideoData. Each server call builds a URL on Setting.Server and sends it
 * through a Crawler that shares the session's cookie container. A reply of "ok", JSON or base64
 * data means success; a reply with an "error-" prefix means failure, and the result goes to the
 * onError/onOk callbacks. Subtitle edits come in through the OnSubtitle* handlers, change Video
 * under SyncVideo, and end in Save. Save writes a protobuf file under data/<AccountId>/ and
 * uploads it when asked or when more than 300 seconds have passed since the last upload. A video
 * must be set with Load before LoadSubtitles or the handlers do anything, since they return early
 * while Video is null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.IO;
using System.Text;
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Analysis;
using Weldania.Video.Subtitles.Serialize;
using System.Net.Security;
using Weldania.Extractor;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public partial class AccountSession
    {
        /// <summary>
        /// Shared session used by the static members GetVideos and ReconnetVideoFilePath's local
        /// branch; it must be assigned before they run, because they read AccountId, AccountHash
        /// and Cookies through it.
        /// </summary>
        public static AccountSession Instance;
        public AccountSession()
        {
        }


        static readonly string Salt = "YOUR_SALT";
        
        /// <summary>
        /// One random id per process run; WebLog sends it as the sid value and folds it into the
        /// cached log key.
        /// </summary>
        public static Guid Id = Guid.NewGuid();
        /// <summary>
        /// Computed on the first WebLog call that has a user id, then reused for the rest of the
        /// process.
        /// </summary>
        private static string _logKey = string.Empty;
        public UCWorkspace Player;
        public double ActiveTime = -double.MaxValue;
        private bool _isOnline;
        private DateTime _lastSyncTime;
        private SignInResult _signinResult;
        /// <summary>
        /// Serializes access to the data/&lt;AccountId&gt; directory so that saving and listing
        /// video files do not overlap.
        /// </summary>
        private object SyncFile = new object();
        /// <summary>
        /// Guards the contents of the current VideoData: the subtitle list, the language keys, and
        /// the instance itself while it is serialized.
        /// </summary>
        private object SyncVideo = new object();
        public string ExeName = "Mellatec Caption";
        internal Action OnPadModeChanged;
        private bool _padMode;
        private Serialize.VideoData _video;
        private CookieContainer _cookies = new CookieContainer();

        public static string AppName
        {
            get { return Setting.AppName; }
        }

        internal static string ServerMsg;
        internal static string SpeechRecogEngine = "ZYZD";
        internal static string TranslateEngine = "ZYZD";
        internal static string OCREngine = "ZYWT";
        /// <summary>
        /// Asks the update service for server configuration and copies each returned field into the
        /// static engine fields and the Setting values when the response arrives. Later calls such
        /// as WebLog and the subtitle APIs read these Setting URLs, so they see the server's values
        /// only after the response has come back.
        /// </summary>
        internal static void CheckUpdate()
        {
            new CheckUpdate()
            {
                OnResponse = (result) =>
                {
                    ServerMsg = result.ServerMsg;
                    SpeechRecogEngine = result.SpeechRecogEngine;
                    TranslateEngine = result.TranslateEngine;
                    OCREngine = result.OCREngine;
                    Setting.LogUrl = result.LogUrl;
                    Setting.GetPwdUrl = result.GetPwdUrl;
                    Setting.SignUpUrl = result.SignUpUrl;
                    Setting.ZYSpeechRecogUrl = result.ZYSpeechRecogUrl;
                    Setting.ZYOCRUrl = result.ZYOCRUrl;
                    Setting.SubApiUrl = result.SubApiUrl;
                    Setting.VideoLinksApiBasePath = result.VideoLinkApiUrl;
                    Setting.EnableAutoSub = result.EnableAutoSub;
                    // A non-empty server message is shown to the user as a topmost rich-text
                    // dialog.
                    if (!string.IsNullOrEmpty(ServerMsg))
                    {
                        PopupMessage("字幕通系统消息", ServerMsg);
                    }
                }
            }.Run();
        }

        /// <summary>
        /// Runs the dialog through FormClassHelper.InvokeAction on Program.MainUI, so it can be
        /// called from the CheckUpdate response callback as well as from UI code. The message is
        /// passed as HTML.
        /// </summary>
        internal static void PopupMessage(string title, string msg)
        {
            FormClassHelper.InvokeAction(Program.MainUI, () =>
            {
                new FrmRichMessageBox()
                {
                    TopMost = true,
                    Title = title,
                    HtmlMessage = msg
                }.ShowDialog();
            });
        }

        /// <summary>
        /// Sends one usage-log hit as a GET to Setting.LogUrl. Nothing is sent when no stored user
        /// info gives a user id. The key is an MD5 of AppName + session id + user id, computed once
        /// and cached in _logKey. The time value is DateTime.Now as UTC file-time ticks. Any
        /// failure of the request is swallowed, so logging never throws into the caller.
        /// </summary>
        public static void WebLog(string action)
        {
            string logApi = Setting.LogUrl;
            string sid = Id.ToString();
            string uid = GetUserId();
            if (string.IsNullOrEmpty(sid) || string.IsNullOrEmpty(uid))
            {
                return;
            }
            if (string.IsNullOrEmpty(_logKey))
            {
                _logKey = CalcLogKey(AppName, sid, uid);
            }
            WebClient webClient = new WebClient();
            string url = string.Format("{0}?app={1}&sid={2}&uid={3}&time={4}&act={5}&key={6}&version={7}&versionNum={8}",
                logApi, AppName, sid, uid, DateTime.Now.ToFileTimeUtc(), action, _logKey, "1.5.0.6", Setting.VersionNumber);
            try
            {
                webClient.DownloadString(new Uri(url));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses FormsAuthentication's MD5 helper, which returns the digest as uppercase hexadecimal
        /// text.
        /// </summary>
        private static string CalcLogKey(string appName, string sid, string uid)
        {
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(appName + sid + uid, "MD5");
        }

        /// <summary>
        /// Forwards to the workspace when one is attached; with no Player the call does nothing.
        /// </summary>
        public void Active(SubtitleInfo sub)
        {
            if (Player != null)
            {
                Player.Active(sub);
            }
        }

        /// <summary>
        /// Set while LoadSubtitles fills a SubtitleSet; the OnSubtitle* handlers return at once
        /// while it is true.
        /// </summary>
        public bool FrozenVideoData { get; set; }

        /// <summary>
        /// Builds the window title: ExeName, then the account name in parentheses when online, then
        /// " - " and the video title when a video with a title is loaded. For example, when signed
        /// in as "bob" with video "Intro", the result is ExeName + " ( 当前帐号: bob )  - Intro".
        /// </summary>
        public string ExeTitle
        {
            get
            {
                string exe = ExeName;
                string accountTitle = null;
                if (IsOnline)
                {
                    accountTitle = AccountTitle;

                }
                string videoTile = null;
                // The video title is read under SyncVideo so a concurrent Load or SignOut cannot
                // swap Video between the null check and the read.
                lock (SyncVideo)
                {
                    if (Video != null)
                    {
                        videoTile = Video.Title;
                    }
                }
                if (accountTitle != null)
                {
                    exe = exe + " ( 当前帐号: " + AccountTitle + " ) ";

                }
                if (videoTile != null)
                {
                    exe = exe + " - " + videoTile;
                }
                return exe;
            }

        }
        public string AccountId { get; set; }
        public string AccountTitle { get; set; }
        public string AccountHash { get; set; }

        /// <summary>
        /// Restores a saved login from AutoLogin.GetInfo, which must hold exactly
        /// "account|password". Nothing happens when already online or when the stored text is empty
        /// or has a different number of parts. The online version signs in against the server,
        /// except for test accounts. The local version marks the session online without any network
        /// call.
        /// </summary>
        public void AutoLogin()
        {
            if (_isOnline)
            {
                return;
            }
            string userInfo = Weldania.Video.Subtitles.WinFormUI.AutoLogin.GetInfo();
            if (string.IsNullOrEmpty(userInfo))
            {
                return;
            }
            string[] sp = userInfo.Split('|');
            if (sp.Length == 2)
            {
                string account = sp[0];
                string pwd = sp[1];
                if (!Setting.IsLocalVersion)
                {
                    if (!IsTestUser(account))
                    {
                        // Passes null callbacks, so a failed automatic sign-in stays silent and
                        // the session remains offline.
                        SignIn(account, pwd, null, null);
                    }
                }
                else
                {
                    AccountId = AccountTitle = account;
                    AccountHash = CalcMd5(pwd, Salt);
                    IsOnline = true;
                }
            }
        }

        /// <summary>
        /// A test user is any id of exactly 36 characters that begins with "TEST".
        /// </summary>
        internal static bool IsTestUser(string userId)
        {
            return userId.StartsWith("TEST") && userId.Length == 36;
        }

        /// <summary>
        /// Returns the part of the stored login text before the first '|', or the whole text when
        /// there is no '|'. Returns null when nothing is stored.
        /// </summary>
        internal static string GetUserId()
        {
            string userInfo = Weldania.Video.Subtitles.WinFormUI.AutoLogin.GetInfo();
            if (string.IsNullOrEmpty(userInfo))
            {
                return null;
            }
            string[] sp = userInfo.Split('|');
            if (sp.Length != 0)
            {
                return sp[0];
            }
            return null;
        }

        /// <summary>
        /// Reading this while no sign-in result is stored shows a re-login message box and then
        /// returns null, so callers must still check for null.
        /// </summary>
        public SignInResult SigninResult
        {
            get
            {
                if (_signinResult == null)
                {
                    FrmMessageBox.Show("登录失效，请重新登录！", false);
                }
                return _signinResult;
            }
            set { _signinResult = value; }
        }

        /// <summary>
        /// Every assignment raises OnPadModeChanged, even when the value does not change.
        /// </summary>
        public bool PatMode
        {
            get { return _padMode; }
            set
            {
                _padMode = value;
                if (OnPadModeChanged != null)
                {
                    OnPadModeChanged();
                }
            }
        }

        /// <summary>
        /// The setter raises OnStateChange with an empty string after each assignment, whether or
        /// not the value changed. The getter takes no lock, so callers that need a consistent view
        /// lock SyncVideo themselves.
        /// </summary>
        public Serialize.VideoData Video
        {
            get { return _video; }
            set
            {
                lock (SyncVideo)
                {
                    _video = value;
                }
                if (OnStateChange != null) OnStateChange(string.Empty);
            }
        }

        public Action<String> OnStateChange { get; set; }
        /// <summary>
        /// Raises OnStateChange only when the value actually changes, so repeated sign-ins do not
        /// refresh the UI again.
        /// </summary>
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                if (_isOnline == value)
                {
                    return;
                }
                _isOnline = value;
                if (OnStateChange != null) OnStateChange(string.Empty);
            }
        }

        public CookieContainer Cookies
        {
            get
            {
                return _cookies;
            }
        }

        /// <summary>
        /// Registers an account with the signup command. Account, password, email and platform are
        /// URL-escaped into the query. Only an exact "ok" reply counts as success; it marks the
        /// session online with the new account and then calls onOk with an empty string.
        /// </summary>
        public void SignUp(string account, string pwd, string email, string platform, Action<string> onError, Action<string> onOk)
        {

            string path = string.Format("?cmd=signup&id={0}&pwd={1}&email={2}&platform={3}", Uri.EscapeDataString(account), Uri.EscapeDataString(pwd), Uri.EscapeDataString(email), Uri.EscapeDataString(platform));
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            // Transport failures arrive through this event and report the inner exception's
            // message. The response checks below still run afterwards.
            crawler.ExceptionReceived += (sender, e) =>
            {
                if (onError != null)
                {
                    onError(e.InnerException.Message);
                }
            };
            string str = crawler.GetResponseString(new Uri(Setting.Server + path));
            if (str == "ok")
            {
                AccountId = AccountTitle = account;
                AccountHash = CalcMd5(pwd, Salt);
                IsOnline = true;
                if (onOk != null)
                {
                    onOk(string.Empty);
                }
            }
            else
            {
                // For example, "error-exists" becomes "exists"; a reply that is empty after
                // stripping is reported as no server response.
                str = str.Replace("error-", "");
                if (onError != null)
                {
                    onError(string.IsNullOrEmpty(str) ? "服务器未响应" : str);
                }
            }
        }

        /// <summary>
        /// Ends the session on the server. On "ok" it clears the account fields, goes offline,
        /// closes any open video in the workspace, and drops Video, which raises OnStateChange
        /// again.
        /// </summary>
        public void SignOut(Action<string> onError, Action onOk)
        {
            string path = "?cmd=signout";
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            crawler.ExceptionReceived += (sender, e) =>
            {
                if (onError != null)
                {
                    onError(e.InnerException.Message);
                }
            };
            string str = crawler.GetResponseString(new Uri(Setting.Server + path));
            if (str == "ok")
            {
                AccountId = AccountTitle = null;
                AccountHash = null;
                IsOnline = false;
                if (Video != null)
                {
                    Player.CloseVideo(true);
                }
                Video = null;
                if (onOk != null)
                {
                    onOk();
                }
            }
            else
            {
                str = str.Replace("error-", "");
                if (onError != null)
                {
                    onError(string.IsNullOrEmpty(str) ? "服务器未响应" : str);
                }
            }
        }

        /// <summary>
        /// Registers through an external user-centre API. It POSTs a form body and expects a base64
        /// text that decodes to JSON with "code", "message" and "data.email". Code "1000" with an
        /// email counts as success. The session is then marked online, and the public SignUp runs
        /// with platform "yw" and an onOk that goes on to SignIn.
        /// </summary>
        private void SignUp(string account, string pwd, Action<string> onError, Action<string> onOk)
        {
            string url = "http://www.ucenter.example/index.php?g=api&m=ucenter&method=1010";
            string key = "YOUR_API_KEY";
            string body = string.Format("username={0}&password={1}&key={2}", Uri.EscapeDataString(account), Uri.EscapeDataString(pwd), key);
            byte[] data = Encoding.UTF8.GetBytes(body);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = data.Length;
            using (Stream stream = req.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    string responseString = sr.ReadToEnd();
                    // A non-200 status is reported with the body text, or with the no-response
                    // message when the body is empty.
                    if (resp.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        if (onError != null)
                        {
                            onError(string.IsNullOrEmpty(responseString) ? "服务器未响应" : responseString);
                        }
                        return;
                    }
                    if (responseString.Length == 0)
                    {
                        return;
                    }
                    try
                    {
                        // The reply is base64 of JSON text; it is decoded with the system default
                        // code page before parsing.
                        byte[] bresult = Convert.FromBase64String(responseString);
                        JObject jo = JObject.Parse(Encoding.Default.GetString(bresult));
                        string code = (string)jo["code"];
                        string message = (string)jo["message"];
                        if (code != "1000")
                        {
                            if (onError != null)
                            {
                                onError(message);
                            }
                            return;
                        }
                        string email = (string)jo["data"]["email"];
                        if (string.IsNullOrEmpty(email))
                        {
                            if (onError != null)
                            {
                                onError("用户邮箱信息获取失败！");
                            }
                            return;
                        }
                        AccountId = AccountTitle = account;
                        AccountHash = CalcMd5(pwd, Salt);
                        IsOnline = true;
                        SignUp(account, pwd, email, "yw", onError, (str) =>
                        {
                            SignIn(account, pwd, onError, onOk);
                        });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private string GetRealAccount(string account)
        {
            if (account.StartsWith("TEST") && account.Length == 36)
            {
                return account;
            }
            return "@yw_[" + account + "]";
        }

        /// <summary>
        /// Signs in with the signin command. A reply starting with "error" fails, with the "error-"
        /// prefix removed for the message. Any other non-empty reply is parsed as SignInResult
        /// JSON, and on success the account fields are filled and the session goes online. An empty
        /// reply reports no server response. This method registers no ExceptionReceived handler.
        /// </summary>
        public void SignIn(string account, string pwd, Action<string> onError, Action<string> onOk)
        {
            string realAccount = account;
            string path = string.Format("?cmd=signin&id={0}&salt={1}&pwd={2}", Uri.EscapeDataString(account), CalcMd5(pwd, Salt), Uri.EscapeDataString(pwd));
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            string str = crawler.GetResponseString(new Uri(Setting.Server + path));
            if (str.StartsWith("error"))
            {
                str = str.Replace("error-", "");
                // A bare "error-" leaves an empty message, which becomes the no-response text. A
                // bare "error" is reported as-is, because the Replace does not match it.
                if (string.IsNullOrEmpty(str))
                {
                    if (onError != null)
                    {
                        onError("服务器未响应");
                    }
                    return;
                }
                else
                {
                    if (onError != null)
                    {
                        onError(str);
                    }
                    return;
                }
            }
            if (!string.IsNullOrEmpty(str))
            {
                // Assigning through the property stores the result. Reading it back when it is
                // null also shows the re-login message box before onError runs.
                SigninResult = JsonConvert.DeserializeObject<SignInResult>(str);
                if (SigninResult == null)
                {
                    if (onError != null)
                    {
                        onError("数据解析错误，请重试！");
                    }
                    return;
                }
                AccountId = account;
                // realAccount equals account here, so the title shown in ExeTitle is the id that
                // was entered.
                AccountTitle = realAccount;
                AccountHash = CalcMd5(pwd, Salt);
                IsOnline = true;
                if (onOk != null)
                {
                    onOk(string.Empty);
                }
            }
            else
            {
                if (onError != null)
                {
                    onError("服务器未响应");
                }
            }
        }

        /// <summary>
        /// Asks the server to issue a new password for the account; the account id is inserted
        /// without URL escaping. Only an exact "ok" reply is treated as success.
        /// </summary>
        public void ForgetPasswrod(string account, Action<string> onError, Action<string> onOk)
        {
            string path = string.Format("?cmd=newpassword&id={0}", account);
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            string str = crawler.GetResponseString(new Uri(Setting.Server + path));
            if (str == "ok")
            {
                if (onOk != null) onOk(string.Empty);
            }
            else
            {
                str = str.Replace("error-", "");
                if (onError != null)
                {
                    onError(string.IsNullOrEmpty(str) ? "服务器未响应" : str);
                }
            }
        }
        /// <summary>
        /// Changes the password on the server. On "ok" the session goes offline, so the user has to
        /// sign in again with the new password.
        /// </summary>
        public void ResetPassword(string account, string pwd, Action<string> onError, Action<string> onOk)
        {

            string path = string.Format("?cmd=resetpassword&id={0}&pwd={1}", Uri.EscapeDataString(account), Uri.EscapeDataString(pwd));
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            crawler.ExceptionReceived += (sender, e) =>
                {
                    if (onError != null)
                    {
                        onError(e.InnerException.Message);
                    }
                };
            string str = crawler.GetResponseString(new Uri(Setting.Server + path));
            if (str == "ok")
            {
                IsOnline = false;
                if (onOk != null)
                {
                    onOk(string.Empty);
                }
            }
            else
            {
                str = str.Replace("error-", "");
                if (onError != null)
                {
                    onError(string.IsNullOrEmpty(str) ? "服务器未响应" : str);
                }
            }
        }

        /// <summary>
        /// Returns the server's raw reply to queryAccount with no interpretation; the id is not
        /// URL-escaped.
        /// </summary>
        public string QueryAccount(string account)
        {
            string path = string.Format("?cmd=queryAccount&id={0}", account);
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            return crawler.GetResponseString(new Uri(Setting.Server + path));

        }

        /// <summary>
        /// Records a video's new file location. The online version sends the encoded path, title,
        /// creation time and file hash to the server, and treats any reply starting with "ok" as
        /// success. The local version only rewrites the video's file under data/&lt;AccountId&gt;
        /// through the shared Instance.
        /// </summary>
        public void ReconnetVideoFilePath(VideoData video, Action<string> onError, Action onOk)
        {
            if (!Setting.IsLocalVersion)
            {
                string newPath = CommonHelper.EncodePath(video.VideoPath);
                string path = string.Format("?cmd=reconnetvideopath&accountid={0}&videoid={1}&videopath={2}&title={3}&time={4}&fileHash={5}",
                    AccountId, video.VideoId, newPath, video.Title, video.CreatedAt.ToString(), video.FileHash);
                Crawler crawler = new Crawler();
                crawler.CookieManager = _cookies;
                crawler.ExceptionReceived += (sender, e) =>
                {
                    if (onError != null)
                    {
                        onError(e.InnerException.Message);
                    }
                };
                string str = crawler.GetResponseString(new Uri(Setting.Server + path));
                if (str.StartsWith("ok"))
                {
                    if (onOk != null)
                    {
                        onOk();
                    }
                }
                else
                {
                    str = str.Replace("error-", "");
                    if (onError != null)
                    {
                        onError(string.IsNullOrEmpty(str) ? "服务器未响应" : str);
                    }
                }
            }
            else
            {
                Instance.Save(video);
                if (onOk != null) onOk();
            }
        }

        /// <summary>
        /// Deletes a video on the server, authenticating with AccountId and AccountHash as the salt
        /// parameter. Only an exact "ok" counts as success.
        /// </summary>
        public void DeleteVideo(string videoId, Action<string> onError, Action<string> onOk)
        {
            string path = string.Format("?cmd=deleteMyVideo&videoId={0}&id={1}&salt={2}", videoId, AccountId, AccountHash);
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            crawler.ExceptionReceived += (sender, e) =>
            {
                if (onError != null)
                {
                    onError(e.InnerException.Message);
                }
            };
            string str = crawler.GetResponseString(new Uri(Setting.Server + path));
            if (str == "ok")
            {
                if (onOk != null)
                {
                    onOk(string.Empty);
                }
            }
            else
            {
                str = str.Replace("error-", "");
                if (onError != null)
                {
                    onError(string.IsNullOrEmpty(str) ? "服务器未响应" : str);
                }
            }
        }

        /// <summary>
        /// Changes the source and target languages of the current video and reloads the matching
        /// texts into each displayed subtitle. Only a language that actually changed is reloaded. A
        /// subtitle with no stored text for the new language gets null text. The video is then
        /// saved. For example, switching only langTo from "en" to "fr" leaves every TextRaw as it
        /// is and replaces each TextTranslated with its "fr" content or null.
        /// </summary>
        public void SwitchLang(SubtitleSet set, string langFrom, string langTo)
        {
            if (Video == null || set == null)
            {
                return;
            }
            lock (SyncVideo)
            {
                bool rebuildLangRaw = false;
                bool rebuildLangTranslated = false;
                if (Video.LangFrom != langFrom)
                {
                    Video.LangFrom = langFrom;
                    rebuildLangRaw = true;
                }
                if (Video.LangTo != langTo)
                {
                    Video.LangTo = langTo;
                    rebuildLangTranslated = true;
                }
                for (int i = 0; i < set.Count; i++)
                {
                    SubtitleInfo item = set[i];
                    // Subtitles are matched by Id; a displayed item with no matching stored
                    // subtitle keeps its current text.
                    SubtitleData sd = Video.Find(item.Id);
                    if (sd != null)
                    {
                        if (rebuildLangRaw)
                        {
                            SubtitleContentData langContent = sd[langFrom];
                            item.TextRaw = langContent == null ? null : langContent.Value;
                        }
                        if (rebuildLangTranslated)
                        {
                            SubtitleContentData langContent = sd[langTo];
                            item.TextTranslated = langContent == null ? null : langContent.Value;
                        }
                    }
                }
            }
            Save();
        }

        /// <summary>
        /// Makes template the current video and returns the version to use. It returns null when
        /// template is null or already current. When a saved file exists for the template's
        /// VideoId, that saved copy replaces it, but it keeps the template's path, file name and
        /// file hash, because those describe the file opened now.
        /// </summary>
        public VideoData Load(VideoData template)
        {
            if (template == null)
            {
                return null;
            }
            if (template == Video)
            {
                return null;
            }
            // SyncVideo is taken again inside the Video setter; Monitor locks allow re-entry on
            // the same thread.
            lock (SyncVideo)
            {
                Video = template;
                if (!string.IsNullOrEmpty(template.VideoId))
                {
                    Serialize.VideoData dbvideo = Load(AccountId, template.VideoId);
                    if (dbvideo != null)
                    {
                        dbvideo.VideoPath = Video.VideoPath;
                        dbvideo.VideoFileName = Video.VideoFileName;
                        dbvideo.FileHash = Video.FileHash;
                        Video = dbvideo;
                    }
                }
                return Video;
            }
        }

        /// <summary>
        /// Lists the account's videos. The online version fetches them with the myvideos command as
        /// base64 protobuf AccountData. An empty reply throws, "empty" gives an empty list, and an
        /// "error-" reply throws with the server text. The local version reads the .dat files of
        /// the current account.
        /// </summary>
        public static List<VideoData> GetVideos()
        {
            if (!Setting.IsLocalVersion)
            {
                List<VideoData> result = new List<VideoData>();
                string url = Setting.Server + "?cmd=myvideos&rtn=bin&id=" + Instance.AccountId + "&salt=" + Instance.AccountHash;
                Crawler crawler = new Crawler();
                crawler.CookieManager = Instance.Cookies;
                string str = crawler.GetResponseString(new Uri(url));
                if (string.IsNullOrEmpty(str))
                {
                    //未获取视频
                    throw new Exception("获取我的视频失败");
                }
                if (str == "empty")
                {
                    //未获取视频
                    return result;
                }
                if (str.StartsWith("error-"))
                {
                    string error = str.Replace("error-", "");
                    throw new Exception("获取我的视频失败:" + error);
                }
                AccountData account = ProtoBufHelper.DeSerialize<AccountData>(DataHelper.ConvertFromBase64String(str));
                // Walks the server list from the end, so the result is in reverse server order;
                // each path is decoded and the file name is taken from it.
                for (int i = account.Videos.Count - 1; i >= 0; i--)
                {
                    VideoData data1 = account.Videos[i];
                    data1.VideoPath = CommonHelper.DecodePath(data1.VideoPath);
                    FileInfo fi = new FileInfo(data1.VideoPath);
                    data1.VideoFileName = fi.Name;
                    result.Add(data1);
                }
                return result;
            }
            return Instance.GetLocalVideos();
        }

        /// <summary>
        /// Reads the protobuf file data/&lt;accountId&gt;/&lt;videoId&gt;.dat relative to the
        /// working directory. Returns null when the file does not exist.
        /// </summary>
        public static VideoData Load(string accountId, string videoId)
        {
            string path = "data" + Path.DirectorySeparatorChar + accountId + Path.DirectorySeparatorChar + videoId + ".dat";
            if (File.Exists(path))
            {
                return ProtoBufHelper.DeSerialize<VideoData>(File.ReadAllBytes(path));
            }
            return null;
        }

        /// <summary>
        /// Fills the given SubtitleSet from the current video after Attach(set). Subtitles are
        /// sorted first, and each one becomes a SubtitleInfo with the same Id and with text for the
        /// video's current languages. While the items are added, FrozenVideoData is true, so the
        /// OnSubtitle* handlers do not write the loaded items back into Video and save them again.
        /// </summary>
        public void LoadSubtitles(SubtitleSet set)
        {
            if (Video == null || set == null)
            {
                return;
            }
            Attach(set);
            lock (SyncVideo)
            {
                Video.Sort();
                if (Video.Subtitles != null)
                {
                    FrozenVideoData = true;
                    List<SubtitleInfo> subs = new List<SubtitleInfo>();
                    for (int i = 0; i < Video.Subtitles.Count; i++)
                    {
                        SubtitleData sd = Video.Subtitles[i];
                        SubtitleInfo item = new SubtitleInfo();
                        item.Id = sd.Id;
                        UpdateSubtitleInfo(item, sd, Video.LangFrom, Video.LangTo);
                        subs.Add(item);
                    }
                    set.AddRange(subs, true);
                    FrozenVideoData = false;
                }
            }
        }
        /// <summary>
        /// Exports subtitles for one or two languages. The query sends the video's AudioHash as
        /// videoId and AccountId as version. The raw reply text goes to onOk, and an empty reply is
        /// reported as missing subtitle information.
        /// </summary>
        public void DownloadSubtitle(VideoData video, string lang, string lang2, Action<string> onError, Action<string> onOk)
        {
            string path = string.Format("?cmd=export&videoId={0}&version={1}&lang={2}&lang2={3}", video.AudioHash, AccountId, lang, lang2);
            Crawler crawler = new Crawler();
            crawler.CookieManager = _cookies;
            crawler.ExceptionReceived += (sender, e) =>
            {
                if (onError != null)
                {
                    onError(e.InnerException.Message);
                }
            };
            string str = crawler.GetResponseString(new Uri(Setting.Server + path));
            if (string.IsNullOrEmpty(str))
            {
                if (onError != null)
                {
                    onError("该视频字幕信息不存在");
                }
                return;
            }
            if (str.StartsWith("error-"))
            {
                str = str.Replace("error-", "");
                if (onError != null)
                {
                    onError(string.IsNullOrEmpty(str) ? "服务器未响应" : str);
                }
                return;
            }
            if (onOk != null)
            {
                onOk(str);
            }
        }

        /// <summary>
        /// Serializes the video under SyncVideo and hands the bytes, cookies and id to an
        /// UploadVideoDataTask. Upload() runs after the lock is released, so editing is not blocked
        /// during the transfer.
        /// </summary>
        public void Upload(VideoData video)
        {
            if (video == null)
            {
                return;
            }
            byte[] bdata = null;
            UploadVideoDataTask task = new UploadVideoDataTask();
            lock (SyncVideo)
            {
                bdata = ProtoBufHelper.Serialize<VideoData>(video);
                task.Session = this;
                task.Data = bdata;
                task.Cookies = _cookies;
                task.VideoId = video.VideoId;
            }
            task.Upload();
        }

        /// <summary>
        /// Gives the relative path data/&lt;AccountId&gt;/&lt;videoId&gt;.dat, the same place
        /// Save(VideoData) writes to.
        /// </summary>
        internal string GetLocalPath(string videoId)
        {
            return Path.Combine("data" + Path.DirectorySeparatorChar + AccountId, videoId + ".dat");
        }

        /// <summary>
        /// Deserializes every .dat file in the current account's data folder. Files that fail to
        /// parse or yield null are skipped, so one bad file does not hide the others. The list
        /// follows the directory enumeration order.
        /// </summary>
        internal List<VideoData> GetLocalVideos()
        {
            List<VideoData> result = new List<VideoData>();
            lock (SyncFile)
            {
                DirectoryInfo dir = new DirectoryInfo("data" + Path.DirectorySeparatorChar + AccountId);
                if (dir.Exists)
                {
                    foreach (FileInfo fi in dir.GetFiles("*.dat"))
                    {
                        byte[] data = File.ReadAllBytes(fi.FullName);
                        try
                        {
                            VideoData vdata = ProtoBufHelper.DeSerialize<VideoData>(data);
                            if (vdata != null)
                            {
                                result.Add(vdata);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the current video to disk and uploads it when upload is true or when more than
        /// 300 seconds have passed since the last upload. _lastSyncTime starts at
        /// DateTime.MinValue, so the first successful save always uploads. For example, after an
        /// upload at 10:00:00, a save at 10:04:00 (240 s) only writes the file, while one at
        /// 10:05:01 (301 s) also uploads. Math.Abs also triggers an upload when the clock has moved
        /// back by more than 300 s.
        /// </summary>
        public void Save(bool upload = false)
        {
            if (Save(Video))
            {
                DateTime now = DateTime.Now;
                if (upload || Math.Abs((now - _lastSyncTime).TotalSeconds) > 300)
                {
                    _lastSyncTime = now;
                    Upload(Video);
                }
            }
        }

        /// <summary>
        /// Returns false only for a null video. Serialization happens under SyncVideo, and the file
        /// write under SyncFile, so the two locks are never held together. The account folder is
        /// created when missing.
        /// </summary>
        internal bool Save(VideoData videoData)
        {
            if (videoData == null)
            {
                return false;
            }
            byte[] data = null;
            lock (SyncVideo)
            {
                data = ProtoBufHelper.Serialize<VideoData>(videoData);
            }
            lock (SyncFile)
            {
                string path = "data" + Path.DirectorySeparatorChar + AccountId;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                File.WriteAllBytes(Path.Combine(path, videoData.VideoId.ToString() + ".dat"), data);
            }
            return true;
        }

        /// <summary>
        /// Empties the current video's subtitles and saves the result.
        /// </summary>
        public void ClearSubtitles()
        {
            if (Video == null)
            {
                return;
            }
            lock (SyncVideo)
            {
                Video.Clear();
            }
            Save();
        }

        /// <summary>
        /// Replaces all stored subtitles with the given items, using the video's current languages
        /// for the raw and translated text. The items are added in the order given and not sorted.
        /// </summary>
        public void ReplaceSubtitles(IEnumerable<SubtitleInfo> subtitles)
        {
            if (subtitles == null || Video == null)
            {
                return;
            }
            lock (SyncVideo)
            {
                Video.Clear();
                foreach (SubtitleInfo item in subtitles)
                {
                    SubtitleData sd = Create(item, Video.LangFrom, Video.LangTo);
                    Video.Add(sd);
                }
            }
            Save();

        }

        /// <summary>
        /// Adds the new subtitle to Video, then re-sorts and saves. It is skipped while
        /// LoadSubtitles is filling the set or when no video is loaded.
        /// </summary>
        public void OnSubtitleAdded(SubtitleInfo sender, EventArgs e)
        {
            if (FrozenVideoData)
            {
                return;
            }
            if (Video == null)
            {
                return;
            }
            lock (SyncVideo)
            {
                SubtitleData sd = Create(sender, Video.LangFrom, Video.LangTo);
                Video.Add(sd);
                Video.Sort();
            }
            Save();
        }

        /// <summary>
        /// Removes the stored subtitle with the sender's Id and saves; skipped while frozen or when
        /// no video is loaded.
        /// </summary>
        public void OnSubtitleRemoved(SubtitleInfo sender, EventArgs e)
        {
            if (FrozenVideoData)
            {
                return;
            }
            if (Video == null)
            {
                return;
            }
            lock (SyncVideo)
            {
                Video.Remove(sender.Id);
            }
            Save();
        }

        /// <summary>
        /// Copies the sender's times, colour and texts into the stored subtitle with the same Id.
        /// An Id that is not found changes nothing, but the video is still saved.
        /// </summary>
        public void OnSubtitleChanged(SubtitleInfo sender, EventArgs e)
        {
            if (FrozenVideoData)
            {
                return;
            }
            if (Video == null)
            {
                return;
            }
            lock (SyncVideo)
            {
                SubtitleData sd = Video.Find(sender.Id);
                if (sd != null)
                {
                    UpdateSubtitleData(sd, sender, Video.LangFrom, Video.LangTo);
                }
            }
            Save();
        }

        /// <summary>
        /// Hashes the ASCII bytes of txt with MD5 and returns 32 lowercase hex characters without
        /// dashes. The result goes into AccountHash, which is later sent as the salt parameter in
        /// server calls.
        /// </summary>
        private string CalcMd5(string txt, string salt)
        {
            MD5 md5 = MD5.Create();
            byte[] bytes = Encoding.ASCII.GetBytes(txt);
            
            return BitConverter.ToString(md5.ComputeHash(bytes)).ToLower().Replace("-", "");
        }

        /// <summary>
        /// Builds a stored subtitle with the same Id as the displayed one, so Find and Remove can
        /// match them later.
        /// </summary>
        private SubtitleData Create(SubtitleInfo item, string langFrom, string langTo)
        {
            Serialize.SubtitleData sd = new SubtitleData();
            sd.Id = item.Id;
            UpdateSubtitleData(sd, item, langFrom, langTo);
            return sd;
        }

        /// <summary>
        /// The colour is stored as a packed ARGB integer, and the raw and translated texts are
        /// stored under langFrom and langTo. When both keys are equal, the translated text
        /// overwrites the raw text in the same entry.
        /// </summary>
        private void UpdateSubtitleData(SubtitleData sd, SubtitleInfo item, string langFrom, string langTo)
        {
            sd.Start = item.Start;
            sd.MaskColor = item.MaskColor.ToArgb();
            sd.End = item.End;
            StoreContent(sd, langFrom, item.TextRaw);
            StoreContent(sd, langTo, item.TextTranslated);
        }

        /// <summary>
        /// Sets the text for one language key. It updates the first entry with that key, or appends
        /// a new entry with a fresh id. A null content is stored as null and does not remove the
        /// entry.
        /// </summary>
        private void StoreContent(SubtitleData subtitle, string lang, string content)
        {
            if (subtitle.Contents == null)
            {
                subtitle.Contents = new List<SubtitleContentData>();
            }
            SubtitleContentData data = null;
            foreach (SubtitleContentData scd in subtitle.Contents)
            {
                if (scd.Key == lang)
                {
                    data = scd;
                    break;
                }
            }
            if (data == null)
            {
                data = new SubtitleContentData();
                data.Id = CreateGuid();
                data.Key = lang;
                subtitle.Contents.Add(data);
            }
            data.Value = content;

        }

        /// <summary>
        /// A new Guid as 32 lowercase hex characters with the dashes removed.
        /// </summary>
        public static string CreateGuid()
        {
            return Guid.NewGuid().ToString().ToLower().Replace("-","");
        }

        /// <summary>
        /// Copies times, colour and texts from a stored subtitle into a display item. A language
        /// with no stored entry leaves the item's existing text unchanged; SwitchLang does the
        /// opposite and sets it to null.
        /// </summary>
        private void UpdateSubtitleInfo(SubtitleInfo item, SubtitleData sd, string langFrom, string langTo)
        {
            item.Start = sd.Start;
            item.End = sd.End;
            item.MaskColor = Color.FromArgb(sd.MaskColor);
            SubtitleContentData scdRaw = sd[langFrom];
            SubtitleContentData scdTranslation = sd[langTo];
            if (scdRaw != null)
            {
                item.TextRaw = scdRaw.Value;
            }
            if (scdTranslation != null)
            {
                item.TextTranslated = scdTranslation.Value;
            }

        }
    }
}
