/*
 * Serves localized user-interface text. At start-up Load() reads language/lang.config.txt beside
 * the executable to choose a language code and an optional list of selectable languages.
 * Load(string) then deserializes language/<code>/lang.xml into one shared Language object. Each
 * string property passes a fixed key to GetContentIfNotLoad, which resolves the key once through
 * GetContentForLanguage and keeps the result in a static dictionary. SetLang writes a new choice
 * back to the config file in the layout Load() parses. All state is static, so a Load must run
 * before the first text lookup, or empty strings get cached.
 */
using System.IO;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Text;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI.Language
{
    /// <summary>
    /// Keeps all of its state in static fields, so there is one active language per process.
    /// Load(string) replaces the deserialized language, but nothing clears _langMap or Langs.
    /// Cached strings and list entries from earlier calls therefore stay in place across later
    /// loads.
    /// </summary>
    public static class SR
    {
        #region Language Settings

        /// <summary>
        /// This code is both a folder name under language/ and the default choice. Load(string)
        /// compares against it with ordinal, case-sensitive ==, so "ZH-CHS" is treated as
        /// unsupported. It is a mutable static field, and zh_chs further down uses the same text as
        /// a lookup key.
        /// </summary>
        public static string CN = "zh-chs";

        /// <summary>
        /// The second accepted code. Load(string) accepts only this value and CN, and
        /// language/en-us must contain lang.xml for this code to load.
        /// </summary>
        public static string EN = "en-us";

        /// <summary>
        /// Static initializers run in textual order, so this copies CN's value only because CN is
        /// declared above it. Moving this line before CN would leave it null, and CurrentLanguage
        /// below would inherit that null.
        /// </summary>
        public static string DefaultLanguage = CN;

        /// <summary>
        /// Names the folder that Load(string) reads from. It starts as zh-chs and changes only when
        /// Load(string) receives CN or EN. It is updated before any file check. If the chosen
        /// folder or file is then missing, the exception leaves this naming the new code while
        /// _currentLang still holds the previously loaded content.
        /// </summary>
        public static string CurrentLanguage = DefaultLanguage;

        /// <summary>
        /// Holds the deserialized content of the active lang.xml. It stays null until a
        /// Load(string) call finishes reading a file, and GetContentForLanguage returns empty
        /// strings while it is null.
        /// </summary>
        private static Weldania.Video.Subtitles.Serialize.Language _currentLang = null;

        /// <summary>
        /// Exposes the loaded Language object itself, which is null before the first successful
        /// load, so callers must check it before walking its items.
        /// </summary>
        public static Weldania.Video.Subtitles.Serialize.Language CurrentLang
        {
            get
            {
                return _currentLang;
            }
        }

        /// <summary>
        /// Maps each key to its resolved text and is filled only by GetContentIfNotLoad. Entries
        /// are never removed or refreshed. A key read before any Load stores an empty string, and a
        /// later Load(string) of another language leaves already cached text unchanged. Each value
        /// therefore reflects the language that was active when its key was first read.
        /// </summary>
        private static Dictionary<string, string> _langMap = new Dictionary<string, string>();

        /// <summary>
        /// Loads the lang.xml for a language code. An unsupported code is logged but not rejected:
        /// the method keeps the previous CurrentLanguage and loads that folder instead. A missing
        /// folder or file raises a plain Exception with the same message in all three cases.
        /// Malformed XML surfaces as the serializer's InvalidOperationException. In every failure
        /// _currentLang keeps its earlier value.
        /// </summary>
        public static void Load(string lang)
        {
            // Both checks use ordinal string equality, so only the exact lowercase codes pass.
            // Leading or trailing spaces carried over from the config file also make the code
            // fail.
            if (lang == CN)
            {
                CurrentLanguage = lang;
            }
            else if (lang == EN)
            {
                CurrentLanguage = lang;
            }
            else
            {
                // Example: with CurrentLanguage still zh-chs, Load("fr-fr") records this message
                // through Log.Save and goes on to read language/zh-chs/lang.xml. The caller sees
                // no exception for the unsupported code.
                Log.Save("Unsupported language:" + lang, false);
            }
            // The path is resolved against the application base directory, not the working
            // directory. The language folder must therefore sit beside the executable, wherever
            // the program was started from.
            string langFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "language");
            if (!Directory.Exists(langFolder))
            {
                throw new Exception("Lack of language file");
            }
            // Example: with CurrentLanguage en-us this gives <base>\language\en-us. The next check
            // then looks for lang.xml inside that folder.
            string real = Path.Combine(langFolder, CurrentLanguage);
            if (!Directory.Exists(real))
            {
                throw new Exception("Lack of language file");
            }
            string xmlLang = Path.Combine(real, "lang.xml");
            if (!File.Exists(xmlLang))
            {
                // The check uses File.Exists, which returns false for a directory, so a folder
                // named lang.xml also counts as missing here.
                throw new Exception("Lack of language file");
            }
            // The using block closes the file stream even when deserialization throws, so a failed
            // load does not keep the file open.
            using (FileStream fs = File.OpenRead(xmlLang))
            {
                // A new XmlSerializer is built on each call. The XML root element must match what
                // the Language type expects, or Deserialize throws.
                XmlSerializer serializer = new XmlSerializer(typeof(Weldania.Video.Subtitles.Serialize.Language));
                // The field is assigned only after Deserialize returns, so a parse error leaves
                // the old object in place. The as cast yields null instead of throwing if the
                // result is not a Language.
                _currentLang = serializer.Deserialize(fs) as Weldania.Video.Subtitles.Serialize.Language;
            }

        }

        /// <summary>
        /// Acts as the start-up entry point. It picks the language from language/lang.config.txt
        /// and loads it. It then appends one LangItem per listed code to Langs, titling each with
        /// the text the newly loaded file gives for that code. Without a config file it loads
        /// zh-chs and adds nothing to Langs. It must run before the string properties are read,
        /// because anything read earlier is cached as empty.
        /// </summary>
        public static void Load()
        {
            // Only the top folder is checked here, and a missing config file is allowed. A missing
            // language subfolder or lang.xml is reported later by Load(string).
            string langFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "language");
            if (!Directory.Exists(langFolder))
            {
                throw new Exception("Lack of language file");
            }
            // These are the fallbacks for an absent or empty config file. Listed codes are
            // collected separately so their titles can be resolved after the chosen language has
            // loaded.
            string defaultLang = CN;
            List<string> customdKeys = new List<string>();
            string configLang = Path.Combine(langFolder, "lang.config.txt");
            if (File.Exists(configLang))
            {
                // The layout matches what SetLang writes: line one is the active code, line two is
                // blank, and each later line is a selectable code. ReadAllLines drops the final
                // line terminator, so a file ending in a newline gives no extra empty entry.
                string[] strings = File.ReadAllLines(configLang);
                // The first line is taken as-is, without trimming. An empty first line becomes an
                // empty code, which Load(string) logs as unsupported before loading the current
                // folder.
                defaultLang = strings.Length > 0 ? strings[0] : CN;
                // The list is read only when the first line is longer than two characters, the
                // file has at least three lines, and the second line is empty. Example: lines
                // [en-us, "", zh-chs, en-us] pass all three tests and yield the keys zh-chs and
                // en-us. Lines [en-us, zh-chs], or a first line of "en", skip the list and leave
                // Langs unchanged.
                if (defaultLang.Length > 2 && 2 < strings.Length && string.IsNullOrEmpty(strings[1]))
                {
                    for (int i = 2; i < strings.Length; i++)
                    {
                        // Only truly empty lines are skipped. A line of spaces is kept as a key,
                        // and if lang.xml has no entry for it, its LangItem is titled with those
                        // spaces. Repeated codes are all added.
                        if (!string.IsNullOrEmpty(strings[i]))
                        {
                            customdKeys.Add(strings[i]);
                        }
                    }
                }
            }
            // The language is loaded before the loop so GetContentIfNotLoad resolves each code's
            // title from the chosen file. An exception here ends the method before Langs is
            // touched.
            Load(defaultLang);
            foreach (var item in customdKeys)
            {
                // The lookup goes through the shared cache, so a title is fixed at its first
                // lookup. If the same code was read earlier, for example through zh_chs or en_us,
                // that cached text is reused.
                string content = GetContentIfNotLoad(item);
                if (string.IsNullOrEmpty(content))
                {
                    // Falls back to the raw code, so a code with no entry in lang.xml still
                    // appears, for example as "zh-chs", rather than as a blank item.
                    content = item;
                }
                LangItem createItem = new LangItem();
                createItem.Key = item;
                createItem.Title = content;
                // Appends without clearing the list or checking for duplicates, so a second call
                // to Load() adds the same codes again.
                Langs.Add(createItem);
            }
        }

        /// <summary>
        /// Holds the selectable languages gathered by Load(). SetLang reads each entry's Key back
        /// out to rewrite the config file, so an entry removed from this list disappears from the
        /// file at the next save.
        /// </summary>
        public static List<LangItem> Langs = new List<LangItem>();

        /// <summary>
        /// Persists a language choice by rewriting lang.config.txt in the layout Load() parses. It
        /// neither validates the code nor reloads any text, so the choice takes effect only at the
        /// next Load(). An unsupported code written here is logged at that point and replaced by
        /// zh-chs, the initial CurrentLanguage.
        /// </summary>
        internal static void SetLang(string lang)
        {
            // A null or empty code returns early and leaves the existing file untouched.
            if(string.IsNullOrEmpty(lang))
                return;
            // Example: SetLang("en-us") with Langs keys zh-chs and en-us builds the lines en-us,
            // an empty line, zh-chs and en-us, each ended by Environment.NewLine. Load() later
            // reads back the same code and list. A code of two characters or fewer would make
            // Load() ignore the list.
            StringBuilder langShowSb = new StringBuilder();
            langShowSb.AppendLine(lang);
            langShowSb.AppendLine();
            foreach (var item in Langs)
            {
                langShowSb.AppendLine(item.Key);
            }
            // Rebuilds the same path Load() reads, relative to the application base directory. The
            // language folder is not checked here.
            string langFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "language");
            string configLang = Path.Combine(langFolder, "lang.config.txt");
            try
            {
                // Overwrites the whole file. Any exception, such as a missing folder or denied
                // access, is swallowed by the empty catch, so callers get no signal that the
                // choice was not stored.
                File.WriteAllText(configLang, langShowSb.ToString());
            }
            catch
            { }
        }

        /// <summary>
        /// Resolves a key directly against the loaded Language without touching the cache. It
        /// returns an empty string for a null or empty key, when nothing is loaded, when Items is
        /// null, or when no item matches. A match returns that item's Value as stored.
        /// </summary>
        public static string GetContentForLanguage(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;
            if (_currentLang == null)
                return string.Empty;
            if (_currentLang.Items == null)
                return string.Empty;
            // Scans the items linearly with ordinal, case-sensitive comparison. If lang.xml
            // repeats a key, the first occurrence wins.
            foreach (var item in _currentLang.Items)
            {
                if (item.Key == key)
                {
                    return item.Value;
                }
            }
            // To callers, a key absent from lang.xml looks the same as no file having loaded: both
            // give an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Memoizes lookups for each string property below and for Load(). A key is resolved once
        /// and then served from _langMap, even when the result is empty. Example: reading SubmitSR
        /// before any Load stores "" for SubmitKey. It keeps returning "" after Load later
        /// succeeds.
        /// </summary>
        private static string GetContentIfNotLoad(string key)
        {
            // ContainsKey throws ArgumentNullException for a null key. The properties pass string
            // literals and Load() passes only non-empty lines, so neither passes null here.
            if (_langMap.ContainsKey(key))
            {
                return _langMap[key];
            }
            else
            {
                string content = GetContentForLanguage(key);
                // Add throws on an existing key, but this branch runs only after ContainsKey has
                // reported the key absent.
                _langMap.Add(key, content);
                return content;
            }
        }
        #endregion

        #region Message

        /// <summary>
        /// Like every string property below, this forwards a fixed key to the cache. Its value
        /// therefore depends on lang.xml holding an entry with exactly this key.
        /// </summary>
        public static string ProgramRunningSR
        {
            get
            {
                return GetContentIfNotLoad("ProgramRunningKey");
            }
        }

        /// <summary>
        /// 重复运行程序，请先关闭正在运行的程序!
        /// </summary>
        public static string RepetitiveProgramSR
        {
            // A missing key returns an empty string here, not the key itself. Only Load()
            // substitutes the key for an empty title, so a gap in lang.xml yields blank text from
            // these properties.
            get
            {
                return GetContentIfNotLoad("RepetitiveProgramKey");
            }
        }

        /// <summary>
        /// 提示
        /// </summary>
        public static string ConfirmSR
        {
            get
            {
                // ConfirmKey and PromptKey further down are separate entries. Each property reads
                // only its own key, so lang.xml needs both.
                return GetContentIfNotLoad("ConfirmKey");
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public static string SubmitSR
        {
            get
            {
                return GetContentIfNotLoad("SubmitKey");
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        public static string MessageSR
        {
            get
            {
                return GetContentIfNotLoad("MessageKey");
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public static string CancelSR
        {
            get
            {
                return GetContentIfNotLoad("CancelKey");
            }
        }

        /// <summary>
        /// 是
        /// </summary>
        public static string YesSR
        {
            get
            {
                return GetContentIfNotLoad("YesKey");
            }
        }

        /// <summary>
        /// 否
        /// </summary>
        public static string NoSR
        {
            get
            {
                return GetContentIfNotLoad("NoKey");
            }
        }

        /// <summary>
        /// 重试
        /// </summary>
        public static string RetrySR
        {
            get
            {
                return GetContentIfNotLoad("RetryKey");
            }
        }

        /// <summary>
        /// 连接服务器失败，请检查网络
        /// </summary>
        public static string NetworkAddressSR
        {
            get
            {
                return GetContentIfNotLoad("NetworkAddressKey");
            }
        }

        /// <summary>
        /// 关闭智能字幕
        /// </summary>
        public static string IntelligentSubtitleClosedSR
        {
            get
            {
                return GetContentIfNotLoad("IntelligentSubtitleClosedKey");
            }
        }

        /// <summary>
        /// 开启智能字幕（英文）
        /// </summary>
        public static string IntelligentSubtitleEn2CnSR
        {
            get
            {
                return GetContentIfNotLoad("IntelligentSubtitleEn2CnKey");
            }

        }

        /// <summary>
        /// 开启智能字幕（汉语）
        /// </summary>
        public static string IntelligentSubtitleCn2EnSR
        {
            get
            {
                return GetContentIfNotLoad("IntelligentSubtitleCn2EnKey");
            }
        }

        /// <summary>
        /// 请先登录
        /// </summary>
        public static string NeedLogSR
        {
            get
            {
                return GetContentIfNotLoad("NeedLogKey");
            }
        }

        /// <summary>
        /// 成员登录
        /// </summary>
        public static string MemberLogSR
        {
            get
            {
                return GetContentIfNotLoad("MemberLogKey");
            }
        }

        /// <summary>
        /// 个人中心
        /// </summary>
        public static string PersonalCenterSR
        {
            get
            {
                return GetContentIfNotLoad("PersonalCenterKey");
            }
        }

        /// <summary>
        /// 账号
        /// </summary>
        public static string AccountSR
        {
            get
            {
                return GetContentIfNotLoad("AccountKey");
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public static string PasswordSR
        {
            get
            {
                return GetContentIfNotLoad("PasswordKey");
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public static string SignInSR
        {
            get
            {
                return GetContentIfNotLoad("SignInKey");
            }
        }

        /// <summary>
        /// 忘记密码 
        /// </summary>
        public static string ForgotPasswordSR
        {
            get
            {
                return GetContentIfNotLoad("ForgotPasswordKey");
            }
        }

        /// <summary>
        /// 注册账号
        /// </summary>
        public static string RegisterAccountSR
        {
            get
            {
                return GetContentIfNotLoad("RegisterAccountKey");
            }
        }

        /// <summary>
        /// 自动登录
        /// </summary>
        public static string AutomaticLogonSR
        {
            get
            {
                return GetContentIfNotLoad("AutomaticLogonKey");
            }

        }

        /// <summary>
        /// 语音识别引擎设置
        /// </summary>
        public static string EngineSettingsSR
        {
            get
            {
                return GetContentIfNotLoad("EngineSettingsKey");
            }
        }

        /// <summary>
        /// 账号不能为空
        /// </summary>
        public static string AccountNullSR
        {
            get
            {
                return GetContentIfNotLoad("AccountNullKey");
            }
        }

        /// <summary>
        /// 密码不能为空
        /// </summary>
        public static string PasswordNullSR
        {
            get
            {
                return GetContentIfNotLoad("PasswordNullKey");
            }
        }

        /// <summary>
        /// 用户名不存在
        /// </summary>
        public static string UsernotexistSR
        {
            get
            {
                return GetContentIfNotLoad("UsernotexistKey");
            }
        }

        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        public static string IncorrectUserPasswordSR
        {
            get
            {
                return GetContentIfNotLoad("IncorrectUserPasswordKey");
            }
        }

        /// <summary>
        /// 服务无响应
        /// </summary>
        public static string ServerNotRespondSR
        {
            get
            {
                return GetContentIfNotLoad("ServerNotRespondKey");
            }
        }

        /// <summary>
        /// 语音识别引擎
        /// </summary>
        public static string SpeecEngineSR
        {
            get
            {
                return GetContentIfNotLoad("SpeecEngineKey");
            }
        }

        /// <summary>
        /// 翻译引擎
        /// </summary>
        public static string TranslationEngineSR
        {
            get
            {
                return GetContentIfNotLoad("TranslationEngineKey");
            }
        }

        /// <summary>
        /// ZY引擎
        /// </summary>
        public static string ZYSpeechSR
        {
            get
            {
                return GetContentIfNotLoad("ZYSpeechKey");
            }
        }

        /// <summary>
        /// ZY机翻引擎
        /// </summary>
        public static string ZYTranslateSR
        {
            get
            {
                return GetContentIfNotLoad("ZYTranslateKey");
            }
        }
        #endregion


        #region navigation

        /// <summary>
        /// 从本地打开音视频
        /// </summary>
        public static string OpenFileSR
        {
            get
            {
                return GetContentIfNotLoad("OpenFileKey");
            }
        }

        /// <summary>
        /// 打开最近打开的文件
        /// </summary>
        public static string OpenFileListSR
        {
            get
            {
                return GetContentIfNotLoad("OpenFileListKey");
            }
        }

        /// <summary>
        /// 快捷键设置
        /// </summary>
        public static string ShortcutSettingsSR
        {
            get
            {
                return GetContentIfNotLoad("ShortcutSettingsKey");
            }
        }

        /// <summary>
        /// 提取音频特征
        /// </summary>
        public static string ExtractAudioFeaturesSR
        {
            get
            {
                return GetContentIfNotLoad("ExtractAudioFeaturesKey");
            }
        }

        /// <summary>
        /// 敏感内容检测
        /// </summary>
        public static string SensitiveContentDetectionSR
        {
            get
            {
                return GetContentIfNotLoad("SensitiveContentDetectionKey");
            }
        }

        /// <summary>
        /// 打开我的音视频
        /// </summary>
        public static string OpenVideoSR
        {
            get
            {
                return GetContentIfNotLoad("OpenVideoKey");
            }
        }

        /// <summary>
        /// 打开网络视频
        /// </summary>
        public static string OpenNetworkVideoSR
        {
            get
            {
                return GetContentIfNotLoad("OpenNetworkVideoKey");
            }
        }

        /// <summary>
        /// 字幕设置
        /// </summary>
        public static string SubtitleSettingsSR
        {
            get
            {
                return GetContentIfNotLoad("SubtitleSettingsKey");
            }

        }

        /// <summary>
        /// 上传云端
        /// </summary>
        public static string UploadCloudSR
        {
            get
            {
                // This key ends in Keys rather than Key, unlike its neighbours. Lookup is ordinal,
                // so lang.xml must carry this exact spelling.
                return GetContentIfNotLoad("UploadCloudKeys");
            }

        }

        /// <summary>
        /// 打开视频请输入视频地址
        /// </summary>
        public static string VideoAddressSR
        {
            get
            {
                // This key uses the same Keys suffix as UploadCloudSR above, and lang.xml must
                // match it exactly.
                return GetContentIfNotLoad("VideoAddressKeys");
            }

        }

        /// <summary>
        /// 视频播放加载出错
        /// </summary>
        public static string VideoLoadingFailedSR
        {
            get
            {
                return GetContentIfNotLoad("VideoLoadingFailedKey");
            }

        }

        /// <summary>
        /// 标点符号设置
        /// </summary>
        public static string PunctuationSettingsSR
        {
            get
            {
                return GetContentIfNotLoad("PunctuationSettingsKey");
            }
        }

        /// <summary>
        /// 快速设置
        /// </summary>
        public static string QuickSettingSR
        {
            get
            {
                return GetContentIfNotLoad("QuickSettingKey");
            }
        }

        /// <summary>
        /// 字幕
        /// </summary>
        public static string SubtitleSR
        {
            get
            {
                return GetContentIfNotLoad("SubtitleKey");
            }
        }

        /// <summary>
        /// 新闻
        /// </summary>
        public static string NewsSR
        {
            get
            {
                return GetContentIfNotLoad("NewsKey");
            }
        }


        /// <summary>
        /// 快速
        /// </summary>
        public static string FastSpeechSR
        {
            get
            {
                return GetContentIfNotLoad("FastSpeechKey");
            }
        }

        /// <summary>
        /// 慢速
        /// </summary>
        public static string SlowSpeechSR
        {
            get
            {
                return GetContentIfNotLoad("SlowSpeechKey");
            }
        }

        /// <summary>
        /// 静音门限
        /// </summary>
        public static string MuteThresholdSR
        {
            get
            {
                return GetContentIfNotLoad("MuteThresholdKey");
            }
        }

        /// <summary>
        /// 断句间隙
        /// </summary>
        public static string SentenceIntervalSR
        {
            get
            {
                return GetContentIfNotLoad("SentenceIntervalKey");
            }
        }

        /// <summary>
        /// 后向截取
        /// </summary>
        public static string BackwardInterceptionSR
        {
            get
            {
                return GetContentIfNotLoad("BackwardInterceptionKey");
            }
        }

        /// <summary>
        /// 前向截取
        /// </summary>
        public static string ForwardInterceptionSR
        {
            get
            {
                return GetContentIfNotLoad("ForwardInterceptionKey");
            }
        }

        /// <summary>
        /// 字幕显示设置
        /// </summary>
        public static string SubtitleDisplaySR
        {
            get
            {
                return GetContentIfNotLoad("SubtitleDisplayKey");
            }
        }

        /// <summary>
        /// 字幕在视频上方时显示
        /// </summary>
        public static string SubtitlesdisplayedInSR
        {
            get
            {
                return GetContentIfNotLoad("SubtitlesdisplayedInKey");
            }
        }

        /// <summary>
        /// 字幕在视频下方时显示
        /// </summary>
        public static string SubtitlesdisplayedBelowSR
        {
            get
            {
                return GetContentIfNotLoad("SubtitlesdisplayedBelowKey");
            }
        }

        /// <summary>
        /// 静音门限设置，范围2-5，设置过小容易导致断句始末多余，过大容易导致语气词漏删
        /// </summary>
        public static string MuteThresholdInfoSR
        {
            get
            {
                // The ranges quoted in the returned text are only words in lang.xml. Nothing in
                // this getter or the cache checks any value against them.
                return GetContentIfNotLoad("MuteThresholdInfoKey");
            }
        }

        /// <summary>
        /// 断句间隙设置，用于设置两段声音（文字）的间隔时间，范围0.1-20，设置过长容易导致语音分段过长，切割不规范，过短容易分段过碎
        /// </summary>
        public static string SentenceInfoSR
        {
            get
            {
                // As with the other info texts, the ranges described are only part of the returned
                // string and are not enforced here.
                return GetContentIfNotLoad("SentenceInfoKey");
            }
        }

        /// <summary>
        /// 前向截取设置，范围0-1.0，设置时间过长则与前一句话重合，过短可能导致分句语句末尾遗漏 
        /// </summary>
        public static string ForwardInfoSR
        {
            get
            {
                return GetContentIfNotLoad("ForwardInfoKey");
            }
        }

        /// <summary>
        /// 后向截取设置，范围0-1.0 ，设置时间过长与后一句重合，过短可能导致分句开头遗漏
        /// </summary>
        public static string BackwardInfoSR
        {
            get
            {
                return GetContentIfNotLoad("BackwardInfoKey");
            }
        }

        /// <summary>
        /// 个人信息
        /// </summary>
        public static string UserInfoSR
        {
            get
            {
                return GetContentIfNotLoad("UserInfoKey");
            }
        }

        /// <summary>
        /// 消息中心
        /// </summary>
        public static string MsgCenterSR
        {
            get
            {
                return GetContentIfNotLoad("MsgCenterKey");
            }
        }

        /// <summary>
        /// 任务
        /// </summary>
        public static string SubtitleTaskSR
        {
            get
            {
                return GetContentIfNotLoad("SubtitleTaskKey");
            }

        }

        /// <summary>
        /// 退出成员
        /// </summary>
        public static string LogoutSR
        {
            get
            {
                return GetContentIfNotLoad("LogoutKey");
            }
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        public static string QuitSR
        {
            get
            {
                return GetContentIfNotLoad("QuitKey");
            }
        }

        /// <summary>
        /// 关闭程序
        /// </summary>
        public static string CloseSR
        {
            get
            {
                return GetContentIfNotLoad("CloseKey");
            }
        }

        /// <summary>
        /// 用户名：
        /// </summary>
        public static string UserNameSR
        {
            get
            {
                return GetContentIfNotLoad("UserNameKey");
            }
        }

        /// <summary>
        /// 退出账号成功，请重启程序使用新账号登录
        /// </summary>
        public static string AccountSuccessfullyExitedSR
        {
            get
            {
                return GetContentIfNotLoad("AccountSuccessfullyExitedKey");
            }
        }

        /// <summary>
        /// 关闭程序？
        /// </summary>
        public static string QuitWarnSR
        {
            get
            {
                return GetContentIfNotLoad("QuitWarnKey");
            }
        }

        /// <summary>
        /// 欢迎你
        /// </summary>
        public static string WelcomSR
        {
            get
            {
                return GetContentIfNotLoad("WelcomKey");
            }
        }

        /// <summary>
        /// 最小化
        /// </summary>
        public static string MinimizeSR
        {
            get
            {
                return GetContentIfNotLoad("MinimizeKey");
            }
        }

        /// <summary>
        /// 最大化
        /// </summary>
        public static string MaximizeSR
        {
            get
            {
                return GetContentIfNotLoad("MaximizeKey");
            }
        }

        /// <summary>
        /// 向下还原
        /// </summary>
        public static string RestoreSR
        {
            get
            {
                return GetContentIfNotLoad("RestoreKey");
            }
        }
        #endregion


        #region main

        /// <summary>
        /// 系统消息
        /// </summary>
        public static string SystemMsgSR
        {
            get
            {
                return GetContentIfNotLoad("SystemMsgKey");
            }
        }

        /// <summary>
        /// 视频文件不存在
        /// </summary>
        public static string FileNotExistSR
        {
            get
            {
                return GetContentIfNotLoad("FileNotExistKey");
            }
        }

        /// <summary>
        /// 功能开发中
        /// </summary>
        public static string FunctionUnderDevSR
        {
            get
            {
                return GetContentIfNotLoad("FunctionUnderDevKey");
            }
        }

        /// <summary>
        /// 所有文件
        /// </summary>
        public static string AllFilesSR
        {
            get
            {
                return GetContentIfNotLoad("AllFilesKey");
            }
        }

        /// <summary>
        /// 图片文件
        /// </summary>
        public static string ImageFilesSR
        {
            get
            {
                return GetContentIfNotLoad("ImageFilesKey");
            }
        }

        /// <summary>
        /// 视频文件
        /// </summary>
        public static string VideoFilesSR
        {
            get
            {
                return GetContentIfNotLoad("VideoFilesKey");
            }
        }

        /// <summary>
        /// 字幕文件
        /// </summary>
        public static string SubFilesSR
        {
            get
            {
                return GetContentIfNotLoad("SubFilesKey");
            }
        }

        /// <summary>
        /// 媒体文件
        /// </summary>
        public static string MediaFilesSR
        {
            get
            {
                return GetContentIfNotLoad("MediaFilesKey");
            }
        }

        /// <summary>
        /// 微软雅黑
        /// </summary>
        public static string DefaultFontNameSR
        {
            get
            {
                // A font name comes from lang.xml like any other text, so each language file can
                // name its own font. An absent entry yields an empty string rather than a font
                // name.
                return GetContentIfNotLoad("DefaultFontNameKey");
            }
        }
        #endregion


        #region main.work

        /// <summary>
        /// 字幕模式
        /// </summary>
        public static string PatModeSR
        {
            get
            {
                return GetContentIfNotLoad("PatModeKey");
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public static string StartSR
        {
            get
            {
                return GetContentIfNotLoad("StartKey");
            }
        }

        /// <summary>
        /// 指定开始时间，可向上拖动微调“ 15 ”健（分小秒大）精准指定
        /// </summary>
        public static string PatInfoSR
        {
            get
            {
                return GetContentIfNotLoad("PatInfoKey");
            }
        }

        /// <summary>
        /// 视频解析失败！当前视频文件的编码不支持打开。请按以下步骤操作：先打开其它视频文件，再打开当前视频文件，即可成功!
        /// </summary>
        public static string VideoParsingFailedSR
        {
            get
            {
                return GetContentIfNotLoad("VideoParsingFailedKey");
            }
        }

        /// <summary>
        /// 正在加载视频...
        /// </summary>
        public static string LoadingvideoSR
        {
            get
            {
                return GetContentIfNotLoad("LoadingvideoKey");
            }
        }

        /// <summary>
        /// 视频获取（选文件）失败！
        /// </summary>
        public static string GetVideoFailedSR
        {
            get
            {
                return GetContentIfNotLoad("GetVideoFailedKey");
            }
        }

        /// <summary>
        /// 视频文件全路径为空
        /// </summary>
        public static string VideoNullSR
        {
            get
            {
                return GetContentIfNotLoad("VideoNullKey");
            }
        }

        /// <summary>
        /// 原文
        /// </summary>
        public static string OriginalTextSR
        {
            get
            {
                return GetContentIfNotLoad("OriginalTextKey");
            }
        }

        /// <summary>
        /// 译文
        /// </summary>
        public static string TranslationSR
        {
            get
            {
                return GetContentIfNotLoad("TranslationKey");
            }
        }

        /// <summary>
        /// 音译方
        /// </summary>
        public static string PhoneticlanguageSR
        {
            get
            {
                return GetContentIfNotLoad("PhoneticlanguageKey");
            }
        }

        /// <summary>
        /// 叠加视频后，有可能会匹配不上视频和能量条，匹配不上后将不起作用，请知悉！
        /// </summary>
        public static string OverlayVideoSR
        {
            get
            {
                return GetContentIfNotLoad("OverlayVideoKey");
            }
        }

        /// <summary>
        /// 方式 3： 覆盖当前打开的视频文件
        /// </summary>
        public static string OpenNewVideoSR
        {
            get
            {
                return GetContentIfNotLoad("OpenNewVideoKey");
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        public static string OpenSR
        {
            get
            {
                return GetContentIfNotLoad("OpenKey");
            }
        }

        /// <summary>
        /// 方式 2： 重命名新打开的视频文件
        /// </summary>
        public static string ExistSR
        {
            get
            {
                return GetContentIfNotLoad("ExistKey");
            }
        }

        /// <summary>
        /// 重新绑定
        /// </summary>
        public static string ReBindSR
        {
            get
            {
                return GetContentIfNotLoad("ReBindKey");
            }
        }

        /// <summary>
        /// 名相同的视频文件已经绑定过其它视频内容的字幕！
        /// </summary>
        public static string SameNameSR
        {
            get
            {
                return GetContentIfNotLoad("SameNameKey");
            }
        }

        /// <summary>
        /// 内容的视频文件已经绑定过其它视频！
        /// </summary>
        public static string SameContentSR
        {
            get
            {
                return GetContentIfNotLoad("SameContentKey");
            }
        }

        /// <summary>
        /// Resolves VideoKey through the same cache as its documented neighbours.
        /// </summary>
        public static string VideoSR
        {
            get
            {
                return GetContentIfNotLoad("VideoKey");
            }
        }

        /// <summary>
        /// 或
        /// </summary>
        public static string OrSR
        {
            get
            {
                return GetContentIfNotLoad("OrKey");
            }
        }

        /// <summary>
        /// 绑定完成(可在字幕工程文件保存根目录下的字幕版本管理文件夹中查看记录)
        /// </summary>
        public static string BindSuccessSR
        {
            get
            {
                return GetContentIfNotLoad("BindSuccessKey");
            }
        }

        /// <summary>
        /// 白色字幕
        /// </summary>
        public static string WhiteSubSR
        {
            get
            {
                return GetContentIfNotLoad("WhiteSubKey");
            }
        }

        /// <summary>
        /// 视频名：
        /// </summary>
        public static string VideoNameSR
        {
            get
            {
                return GetContentIfNotLoad("VideoNameKey");
            }
        }

        /// <summary>
        /// 翻译语种：
        /// </summary>
        public static string TransLangSR
        {
            get
            {
                return GetContentIfNotLoad("TransLangKey");
            }
        }

        /// <summary>
        /// 源语种：
        /// </summary>
        public static string OriLangSR
        {
            get
            {
                return GetContentIfNotLoad("OriLangKey");
            }
        }


        /// <summary>
        /// 初始化视频失败
        /// </summary>
        public static string InitVideoSR
        {
            get
            {
                return GetContentIfNotLoad("InitVideoKey");
            }
        }

        /// <summary>
        /// 视频名称不能为空
        /// </summary>
        public static string VideoNameNotNullSR
        {
            get
            {
                return GetContentIfNotLoad("VideoNameNotNullKey");
            }
        }

        /// <summary>
        /// 修改视频名称
        /// </summary>
        public static string ChangeVideoNameSR
        {
            get
            {
                return GetContentIfNotLoad("ChangeVideoNameKey");
            }
        }

        /// <summary>
        /// 抽取音频并压缩
        /// </summary>
        public static string ExtractSoundSR
        {
            get
            {
                return GetContentIfNotLoad("ExtractSoundKey");
            }
        }

        /// <summary>
        /// 上传视频文件失败!
        /// </summary>
        public static string UploadWrongSR
        {
            get
            {
                return GetContentIfNotLoad("UploadWrongKey");
            }
        }

        /// <summary>
        /// 压缩音频
        /// </summary>
        public static string CompressedSoundSR
        {
            get
            {
                return GetContentIfNotLoad("CompressedSoundKey");
            }
        }

        /// <summary>
        /// 音频特征分析
        /// </summary>
        public static string AnalyseSoundSR
        {
            get
            {
                return GetContentIfNotLoad("AnalyseSoundKey");
            }
        }

        /// <summary>
        /// 无法打开音视频
        /// </summary>
        public static string CanNotOpenVideoSR
        {
            get
            {
                return GetContentIfNotLoad("CanNotOpenVideoKey");
            }
        }

        /// <summary>
        /// 音频同步失败
        /// </summary>
        public static string SynchronizationFaildSR
        {
            get
            {
                return GetContentIfNotLoad("SynchronizationFaildKey");
            }
        }

        /// <summary>
        /// 语种不一样
        /// </summary>
        public static string LangeuageNotSameSR
        {
            get
            {
                return GetContentIfNotLoad("LangeuageNotSameKey");
            }
        }

        /// <summary>
        /// 请设置语言
        /// </summary>
        public static string LanguageSetSR
        {
            get
            {
                return GetContentIfNotLoad("LanguageSetKey");
            }
        }

        /// <summary>
        /// 请先点击打开音视频按钮
        /// </summary>
        public static string FirstOpenVideoSR
        {
            get
            {
                return GetContentIfNotLoad("FirstOpenVideoKey");
            }
        }

        /// <summary>
        /// 由于该音视频对应的字幕或者时间轴已经存在，所以暂时无法生成。
        /// </summary>
        public static string AllInOneWarnSR
        {
            get
            {
                return GetContentIfNotLoad("AllInOneWarnKey");
            }
        }

        /// <summary>
        /// 选择自动全流程？
        /// </summary>
        public static string AutoAllInOneSR
        {
            get
            {
                return GetContentIfNotLoad("AutoAllInOneKey");
            }
        }

        /// <summary>
        /// 一键生成
        /// </summary>
        public static string AllInOneOverrideSR
        {
            get
            {
                return GetContentIfNotLoad("AllInOneOverrideKey");
            }
        }

        /// <summary>
        /// 保存成功后点击"开启处理"后开始处理音视频
        /// </summary>
        public static string BeginProcessingSR
        {
            get
            {
                return GetContentIfNotLoad("BeginProcessingKey");
            }
        }

        /// <summary>
        /// 正在进行音视频特征分析处理...
        /// </summary>
        public static string BeingProcessedSR
        {
            get
            {
                return GetContentIfNotLoad("BeingProcessedKey");
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        public static string SetSR
        {
            get
            {
                return GetContentIfNotLoad("SetKey");
            }
        }

        /// <summary>
        /// 操作
        /// </summary>
        public static string OperationSR
        {
            get
            {
                return GetContentIfNotLoad("OperationKey");
            }
        }

        /// <summary>
        /// 查看音视频处理结果
        /// </summary>
        public static string ApplyResultSR
        {
            get
            {
                return GetContentIfNotLoad("ApplyResultKey");
            }
        }

        /// <summary>
        /// 如果上述参数不合理，可调整参数进行重新分析：
        /// </summary>
        public static string DetailedParametersSR
        {
            get
            {
                return GetContentIfNotLoad("DetailedParametersKey");
            }
        }

        /// <summary>
        /// 语音自动时间轴
        /// </summary>
        public static string SpeechAutoTimelineSR
        {
            get
            {
                return GetContentIfNotLoad("SpeechAutoTimelineKey");
            }
        }

        /// <summary>
        /// 切头部尾部
        /// </summary>
        public static string CutHeadEndSR
        {
            get
            {
                return GetContentIfNotLoad("CutHeadEndKey");
            }
        }

        /// <summary>
        /// 静音标记
        /// </summary>
        public static string CutEndSR
        {
            get
            {
                return GetContentIfNotLoad("CutEndKey");
            }
        }

        /// <summary>
        /// 字幕自动时间轴
        /// </summary>
        public static string ImageAutoTimeLineSR
        {
            get
            {
                return GetContentIfNotLoad("ImageAutoTimeLineKey");
            }
        }

        /// <summary>
        /// 音频切分功能
        /// </summary>
        public static string AudioCutSR
        {
            get
            {
                return GetContentIfNotLoad("AudioCutKey");
            }
        }

        /// <summary>
        /// 正在进行音频分析处理...
        /// </summary>
        public static string BeingAnalysedSR
        {
            get
            {
                return GetContentIfNotLoad("BeingAnalysedKey");
            }
        }

        /// <summary>
        /// 开启处理：处理音视频，列出静音部分和语音部分，如处理后有问题可重新处理
        /// </summary>
        public static string BeginAnalyseSR
        {
            get
            {
                return GetContentIfNotLoad("BeginAnalyseKey");
            }
        }

        /// <summary>
        /// 字幕断句处理
        /// </summary>
        public static string SubtitleCutSR
        {
            get
            {
                return GetContentIfNotLoad("SubtitleCutKey");
            }
        }

        /// <summary>
        /// 按单句切割处理
        /// </summary>
        public static string CutOneSR
        {
            get
            {
                return GetContentIfNotLoad("CutOneKey");
            }
        }

        /// <summary>
        /// 语音识别
        /// </summary>
        public static string SpeecRecoSR
        {
            get
            {
                return GetContentIfNotLoad("SpeecRecoKey");
            }
        }

        /// <summary>
        /// 字幕识别
        /// </summary>
        public static string SubRecoSR
        {
            get
            {
                return GetContentIfNotLoad("SubRecoKey");
            }
        }

        /// <summary>
        /// 切头部尾部识别
        /// </summary>
        public static string RecoHeadEndSR
        {
            get
            {
                return GetContentIfNotLoad("RecoHeadEndKey");
            }
        }

        /// <summary>
        /// 其它识别
        /// </summary>
        public static string RecoCurrentSR
        {
            get
            {
                return GetContentIfNotLoad("RecoCurrentKey");
            }
        }

        /// <summary>
        /// 尚未打开需要解析的音视频文件，或该文件可能不受支持。
        /// </summary>
        public static string NotOpenedSR
        {
            get
            {
                return GetContentIfNotLoad("NotOpenedKey");
            }
        }

        /// <summary>
        /// 当前没有可用音频,请选择菜单：视频文件》打开视频文件  载入视频文件音频或者视频 
        /// </summary>
        public static string AudioWarnSR
        {
            get
            {
                return GetContentIfNotLoad("AudioWarnKey");
            }
        }

        /// <summary>
        /// 当前没有可用时间轴，请先使用语音识别或者从外部进行加载时间轴
        /// </summary>
        public static string TimelineWarnSR
        {
            get
            {
                return GetContentIfNotLoad("TimelineWarnKey");
            }
        }

        /// <summary>
        /// 保存进入行走模式后自动开始语音识别
        /// </summary>
        public static string BeginRecognizeSR
        {
            get
            {
                return GetContentIfNotLoad("BeginRecognizeKey");
            }
        }

        /// <summary>
        /// 正在进行语音识别请稍后...
        /// </summary>
        public static string BeingRecognizeSR
        {
            get
            {
                return GetContentIfNotLoad("BeingRecognizeKey");
            }
        }

        /// <summary>
        /// 当前没有可用字幕，请选择导入字幕
        /// </summary>
        public static string SubWarnSR
        {
            get
            {
                return GetContentIfNotLoad("SubWarnKey");
            }
        }

        /// <summary>
        /// 字幕导入
        /// </summary>
        public static string ImportSubSR
        {
            get
            {
                return GetContentIfNotLoad("ImportSubKey");
            }
        }

        /// <summary>
        /// 此字幕文件中同时包含原文和译文字幕！
        /// </summary>
        public static string ImportContainBothSR
        {
            get
            {
                return GetContentIfNotLoad("ImportContainBothKey");
            }
        }

        /// <summary>
        /// 此字幕文件中包含译文字幕！
        /// </summary>
        public static string ImportContainTransSR
        {
            get
            {
                return GetContentIfNotLoad("ImportContainTransKey");
            }
        }

        /// <summary>
        /// 此字幕文件中包含原文字幕！
        /// </summary>
        public static string ImportContainOriSR
        {
            get
            {
                return GetContentIfNotLoad("ImportContainOriKey");
            }
        }

        /// <summary>
        /// 点击“确定”根据上述显示导入原文译文,点击“最近导入”选中上次导入的字幕。
        /// </summary>
        public static string ImportChooseSR
        {
            get
            {
                return GetContentIfNotLoad("ImportChooseKey");
            }
        }

        /// <summary>
        /// 字幕导入
        /// </summary>
        public static string ImportFileOptSR
        {
            get
            {
                return GetContentIfNotLoad("ImportFileOptKey");
            }
        }

        /// <summary>
        /// 导入选项
        /// </summary>
        public static string ImportOptSR
        {
            get
            {
                return GetContentIfNotLoad("ImportOptKey");
            }
        }

        /// <summary>
        /// 覆盖字幕
        /// </summary>
        public static string ImportOverwriteSubSR
        {
            get
            {
                return GetContentIfNotLoad("ImportOverwriteSubKey");
            }
        }

        /// <summary>
        /// 插入字幕
        /// </summary>
        public static string ImportInsertSubSR
        {
            get
            {
                return GetContentIfNotLoad("ImportInsertSubKey");
            }
        }

        /// <summary>
        /// 字幕导入失败！请选择正确的文件进行导入！
        /// </summary>
        public static string ImportSubErrorSR
        {
            get
            {
                return GetContentIfNotLoad("ImportSubErrorKey");
            }
        }

        /// <summary>
        /// 选中文件不是正确的ass文件,请检查文件后缀或文件内容!
        /// </summary>
        public static string NotCorrectASSFileSR
        {
            get
            {
                return GetContentIfNotLoad("NotCorrectASSFileKey");
            }
        }

        /// <summary>
        /// 自动机翻
        /// </summary>
        public static string AutomaticTranslationSR
        {
            get
            {
                return GetContentIfNotLoad("AutomaticTranslationKey");
            }
        }

        /// <summary>
        /// 当前没有可用的翻译字幕，请选择菜单：字幕编辑》智能优化》自动翻译正文  或导入翻译字幕使用
        /// </summary>
        public static string TranslationWarnSR
        {
            get
            {
                return GetContentIfNotLoad("TranslationWarnKey");
            }
        }

        /// <summary>
        /// 正在进行自动机翻中...
        /// </summary>
        public static string BeingTransSR
        {
            get
            {
                return GetContentIfNotLoad("BeingTransKey");
            }
        }

        /// <summary>
        /// 保存进入行走模式后自动开始机翻处理
        /// </summary>
        public static string BeginTransSR
        {
            get
            {
                return GetContentIfNotLoad("BeginTransKey");
            }
        }

        /// <summary>
        /// 字幕导出
        /// </summary>
        public static string ExportSubSR
        {
            get
            {
                return GetContentIfNotLoad("ExportSubKey");
            }
        }

        /// <summary>
        /// 导出选项
        /// </summary>
        public static string ExportOptSR
        {
            get
            {
                return GetContentIfNotLoad("ExportOptKey");
            }
        }

        /// <summary>
        /// 导出设置
        /// </summary>
        public static string ExportSettingSR
        {
            get
            {
                return GetContentIfNotLoad("ExportSettingKey");
            }
        }

        /// <summary>
        /// 导出视频
        /// </summary>
        public static string ExportVideoSR
        {
            get
            {
                return GetContentIfNotLoad("ExportVideoKey");
            }
        }

        /// <summary>
        /// 导出视频文件格式
        /// </summary>
        public static string VideoFormatSR
        {
            get
            {
                return GetContentIfNotLoad("VideoFormatKey");
            }
        }

        /// <summary>
        /// txt
        /// </summary>
        public static string TxtSR
        {
            get
            {
                // Format labels also go through lang.xml. A missing entry gives an empty label
                // rather than the format name.
                return GetContentIfNotLoad("TxtKey");
            }
        }

        /// <summary>
        /// excel
        /// </summary>
        public static string ExcelSR
        {
            get
            {
                return GetContentIfNotLoad("ExcelKey");
            }
        }

        /// <summary>
        /// sub
        /// </summary>
        public static string SubSR
        {
            get
            {
                return GetContentIfNotLoad("SubKey");
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public static string EndSR
        {
            get
            {
                return GetContentIfNotLoad("EndKey");
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public static string HeadSR
        {
            get
            {
                return GetContentIfNotLoad("HeadKey");
            }
        }

        /// <summary>
        /// 导出成功
        /// </summary>
        public static string ExportSuccessSR
        {
            get
            {
                return GetContentIfNotLoad("ExportSuccessKey");
            }
        }

        /// <summary>
        /// 导出为ass字幕
        /// </summary>
        public static string ExportAsSubSR
        {
            get
            {
                return GetContentIfNotLoad("ExportAsSubKey");
            }
        }

        /// <summary>
        /// 无原文字幕
        /// </summary>
        public static string NoOriSubSR
        {
            get
            {
                return GetContentIfNotLoad("NoOriSubKey");
            }
        }

        /// <summary>
        /// 无译文字幕
        /// </summary>
        public static string NoTransSubSR
        {
            get
            {
                return GetContentIfNotLoad("NoTransSubKey");
            }
        }

        /// <summary>
        /// 无字幕
        /// </summary>
        public static string NoSubSR
        {
            get
            {
                return GetContentIfNotLoad("NoSubKey");
            }
        }

        /// <summary>
        /// 将ass字幕内嵌到一体化频道
        /// </summary>
        public static string VideoChannelSubSR
        {
            get
            {
                return GetContentIfNotLoad("VideoChannelSubKey");
            }
        }

        /// <summary>
        /// 将ass字幕内嵌到左右并列或者上下视频中
        /// </summary>
        public static string VideoLocationSubSR
        {
            get
            {
                return GetContentIfNotLoad("VideoLocationSubKey");
            }
        }

        /// <summary>
        /// 导出为
        /// </summary>
        public static string ExportAsSR
        {
            get
            {
                return GetContentIfNotLoad("ExportAsKey");
            }
        }

        /// <summary>
        /// Reads VideoExportCompleteKey, and like the other properties returns an empty string
        /// until lang.xml supplies that key.
        /// </summary>
        public static string VideoExportCompleteSR
        {
            get
            {
                return GetContentIfNotLoad("VideoExportCompleteKey");
            }
        }

        /// <summary>
        /// 分享
        /// </summary>
        public static string ShareSR
        {
            get
            {
                return GetContentIfNotLoad("ShareKey");
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public static string SaveSR
        {
            get
            {
                return GetContentIfNotLoad("SaveKey");
            }
        }

        /// <summary>
        /// 保存成功
        /// </summary>
        public static string SaveSuccessSR
        {
            get
            {
                return GetContentIfNotLoad("SaveSuccessKey");
            }
        }

        /// <summary>
        ///没有数据保存！
        /// </summary>
        public static string NoDataSaveSR
        {
            get
            {
                return GetContentIfNotLoad("NoDataSaveKey");
            }
        }

        /// <summary>
        /// 空句添加失败
        /// </summary>
        public static string AddSubFailedSR
        {
            get
            {
                return GetContentIfNotLoad("AddSubFailedKey");
            }
        }

        /// <summary>
        /// 添加空句
        /// </summary>
        public static string AddSubSR
        {
            get
            {
                return GetContentIfNotLoad("AddSubKey");
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public static string BeginTimeSR
        {
            get
            {
                // BeginTimeKey is separate from HeadKey, and EndTimeKey from EndKey. Each pair is
                // cached independently and needs its own entry in lang.xml.
                return GetContentIfNotLoad("BeginTimeKey");
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public static string EndTimeSR
        {
            get
            {
                return GetContentIfNotLoad("EndTimeKey");
            }
        }

        /// <summary>
        /// 新建
        /// </summary>
        public static string CreateSR
        {
            get
            {
                return GetContentIfNotLoad("CreateKey");
            }
        }

        /// <summary>
        /// 正在进行语音识别处理...
        /// </summary>
        public static string BeingRecoSR
        {
            get
            {
                return GetContentIfNotLoad("BeingRecoKey");
            }
        }

        /// <summary>
        /// 原文
        /// </summary>
        public static string OriSR
        {
            get
            {
                // OriKey is a separate entry from OriginalTextKey, so the two can hold different
                // text and are looked up independently.
                return GetContentIfNotLoad("OriKey");
            }
        }

        /// <summary>
        /// 直到最后
        /// </summary>
        public static string ToTheEndSR
        {
            get
            {
                return GetContentIfNotLoad("ToTheEndKey");
            }
        }

        /// <summary>
        /// 请按要设置的组合键
        /// </summary>
        public static string InputNewShortcutSR
        {
            get
            {
                return GetContentIfNotLoad("InputNewShortcutKey");
            }
        }


        /// <summary>
        /// 点击选择保存文件夹
        /// </summary>
        public static string SaveAudioFileSR
        {
            get
            {
                return GetContentIfNotLoad("SaveAudioFileKey");
            }
        }


        /// <summary>
        /// Reads SwordsWarnKey through the cache, with the same empty-string result when the entry
        /// is absent.
        /// </summary>
        public static string SwordsWarnSR
        {
            get
            {
                return GetContentIfNotLoad("SwordsWarnKey");
            }
        }

        /// <summary>
        /// 字幕内容不符合规范，点击右键“重新敏感检测”。
        /// </summary>
        public static string SwordsInfoSR
        {
            get
            {
                return GetContentIfNotLoad("SwordsInfoKey");
            }
        }

        /// <summary>
        /// 目前只支持汉英双语检测
        /// </summary>
        public static string OnlySupportEnCnSR
        {
            get
            {
                return GetContentIfNotLoad("OnlySupportEnCnKey");
            }
        }

        /// <summary>
        /// 当前视频中没有包含敏感内容
        /// </summary>
        public static string NoSensitiveSR
        {
            get
            {
                return GetContentIfNotLoad("NoSensitiveKey");
            }
        }
        #endregion

        #region styles

        /// <summary>
        /// 请输入字幕样式名称
        /// </summary>
        public static string SubStyleNameSR
        {
            get
            {
                return GetContentIfNotLoad("SubStyleNameKey");
            }
        }

        /// <summary>
        /// 已经该样式名
        /// </summary>
        public static string StyleHaveSR
        {
            get
            {
                return GetContentIfNotLoad("StyleHaveKey");
            }
        }

        /// <summary>
        /// 是否删除字幕样式
        /// </summary>
        public static string WhetherToDeleteStyleSR
        {
            get
            {
                return GetContentIfNotLoad("WhetherToDeleteStyleKey");
            }
        }

        /// <summary>
        /// 删除确认
        /// </summary>
        public static string DeleteConfirmSR
        {
            get
            {
                return GetContentIfNotLoad("DeleteConfirmKey");
            }
        }

        /// <summary>
        /// 应用全局样式
        /// </summary>
        public static string ApplyGlobalStyleSR
        {
            get
            {
                return GetContentIfNotLoad("ApplyGlobalStyleKey");
            }
        }

        /// <summary>
        /// 测试样式
        /// </summary>
        public static string TestStyleSR
        {
            get
            {
                return GetContentIfNotLoad("TestStyleKey");
            }
        }

        /// <summary>
        /// 添加样式
        /// </summary>
        public static string AddStyleSR
        {
            get
            {
                return GetContentIfNotLoad("AddStyleKey");
            }
        }

        /// <summary>
        /// 添加全局样式
        /// </summary>
        public static string AddGlobalStyleSR
        {
            get
            {
                return GetContentIfNotLoad("AddGlobalStyleKey");
            }
        }

        /// <summary>
        /// 输入新样式
        /// </summary>
        public static string EnterNewStyleSR
        {
            get
            {
                return GetContentIfNotLoad("EnterNewStyleKey");
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public static string ResetSR
        {
            get
            {
                return GetContentIfNotLoad("ResetKey");
            }
        }

        /// <summary>
        /// 编辑字幕样式
        /// </summary>
        public static string NEditStyleSR
        {
            get
            {
                return GetContentIfNotLoad("NEditStyleKey");
            }
        }

        /// <summary>
        /// 应用样式
        /// </summary>
        public static string ApplyStyleSR
        {
            get
            {
                return GetContentIfNotLoad("ApplyStyleKey");
            }
        }

        /// <summary>
        /// 删除样式
        /// </summary>
        public static string DeleteStyleSR
        {
            get
            {
                return GetContentIfNotLoad("DeleteStyleKey");
            }
        }

        /// <summary>
        /// 预览
        /// </summary>
        public static string previewSR
        {
            get
            {
                // The key begins with a lowercase letter. Matching is case-sensitive, so an entry
                // spelled PreviewKey would not be found.
                return GetContentIfNotLoad("previewKey");
            }
        }

        /// <summary>
        /// 字体
        /// </summary>
        public static string FontSR
        {
            get
            {
                return GetContentIfNotLoad("FontKey");
            }
        }

        /// <summary>
        /// 描边
        /// </summary>
        public static string StrokeSR
        {
            get
            {
                return GetContentIfNotLoad("StrokeKey");
            }
        }

        /// <summary>
        /// 边距
        /// </summary>
        public static string MarginSR
        {
            get
            {
                return GetContentIfNotLoad("MarginKey");
            }
        }

        /// <summary>
        /// 对齐方式
        /// </summary>
        public static string AlignmentSR
        {
            get
            {
                return GetContentIfNotLoad("AlignmentKey");
            }
        }

        /// <summary>
        /// 左右：
        /// </summary>
        public static string LeftAndRightSR
        {
            get
            {
                return GetContentIfNotLoad("LeftAndRightKey");
            }
        }

        /// <summary>
        /// 上下：
        /// </summary>
        public static string TopAndBottomSR
        {
            get
            {
                return GetContentIfNotLoad("TopAndBottomKey");
            }
        }

        /// <summary>
        /// 宽度：
        /// </summary>
        public static string WidthSR
        {
            get
            {
                return GetContentIfNotLoad("WidthKey");
            }
        }

        /// <summary>
        /// 字体大小：
        /// </summary>
        public static string FontSizeSR
        {
            get
            {
                return GetContentIfNotLoad("FontSizeKey");
            }
        }

        /// <summary>
        /// 测试
        /// </summary>
        public static string TestSR
        {
            get
            {
                return GetContentIfNotLoad("TestKey");
            }
        }

        /// <summary>
        /// 请输入样式信息
        /// </summary>
        public static string EditStyleInfoSR
        {
            get
            {
                return GetContentIfNotLoad("EditStyleInfoKey");
            }
        }

        /// <summary>
        /// 不能低于
        /// </summary>
        public static string NotLowerSR
        {
            get
            {
                // The getter takes no arguments, so it returns only the stored phrase. Any limit
                // shown with it has to be joined on by the caller.
                return GetContentIfNotLoad("NotLowerKey");
            }
        }

        /// <summary>
        /// 不能高于
        /// </summary>
        public static string NotMoreSR
        {
            get
            {
                return GetContentIfNotLoad("NotMoreKey");
            }
        }

        /// <summary>
        /// 提示
        /// </summary>
        public static string PromptSR
        {
            get
            {
                return GetContentIfNotLoad("PromptKey");
            }
        }
        #endregion

        #region subtitle



        /// <summary>
        /// 删除当前字幕
        /// </summary>
        public static string DeleteOneSubSR
        {
            get
            {
                return GetContentIfNotLoad("DeleteOneSubKey");
            }
        }

        /// <summary>
        /// 空句添加失败,即将指定本行与下行音频位置
        /// </summary>
        public static string AddSubFailed2SR
        {
            get
            {
                // AddSubFailed2Key is an independent entry from AddSubFailedKey, and each has its
                // own cache slot.
                return GetContentIfNotLoad("AddSubFailed2Key");
            }
        }

        /// <summary>
        /// 欢迎访问！
        /// </summary>
        public static string Welcom2SR
        {
            get
            {
                // Welcom2Key is separate from WelcomKey, and the two are resolved and cached
                // independently.
                return GetContentIfNotLoad("Welcom2Key");
            }
        }
        #endregion

        #region subtitle.option

        /// <summary>
        /// 匹配正文
        /// </summary>
        public static string SearchSubSR
        {
            get
            {
                return GetContentIfNotLoad("SearchSubKey");
            }
        }

        /// <summary>
        /// 切换双语字幕位置
        /// </summary>
        public static string BilingualSwitchSR
        {
            get
            {
                return GetContentIfNotLoad("BilingualSwitchKey");
            }
        }

        /// <summary>
        /// 时间轴
        /// </summary>
        public static string TimeSR
        {
            get
            {
                return GetContentIfNotLoad("TimeKey");
            }
        }

        /// <summary>
        /// 清除原文
        /// </summary>
        public static string ClearOriSR
        {
            get
            {
                return GetContentIfNotLoad("ClearOriKey");
            }
        }

        /// <summary>
        /// 清除译文
        /// </summary>
        public static string ClearTransSR
        {
            get
            {
                return GetContentIfNotLoad("ClearTransKey");
            }
        }

        /// <summary>
        /// 清除时间轴
        /// </summary>
        public static string ClearTimelineSR
        {
            get
            {
                return GetContentIfNotLoad("ClearTimelineKey");
            }
        }

        /// <summary>
        /// 导入时间轴
        /// </summary>
        public static string NotLoadTimelineSR
        {
            get
            {
                return GetContentIfNotLoad("NotLoadTimelineKey");
            }
        }

        /// <summary>
        /// 时间轴微调
        /// </summary>
        public static string AdjustTimelineSR
        {
            get
            {
                return GetContentIfNotLoad("AdjustTimelineKey");
            }
        }

        /// <summary>
        /// 秒
        /// </summary>
        public static string SecondSR
        {
            get
            {
                return GetContentIfNotLoad("SecondKey");
            }
        }
        #endregion

        #region member

        /// <summary>
        /// 删除
        /// </summary>
        public static string DelVideoSR
        {
            get
            {
                return GetContentIfNotLoad("DelVideoKey");
            }
        }

        /// <summary>
        /// 我的视频
        /// </summary>
        public static string MyMediaSR
        {
            get
            {
                return GetContentIfNotLoad("MyMediaKey");
            }
        }

        /// <summary>
        /// 绑定时间
        /// </summary>
        public static string BindTimeSR
        {
            get
            {
                return GetContentIfNotLoad("BindTimeKey");
            }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        public static string PreviousPageSR
        {
            get
            {
                return GetContentIfNotLoad("PreviousPageKey");
            }
        }

        /// <summary>
        /// 首页
        /// </summary>
        public static string FirstPageSR
        {
            get
            {
                return GetContentIfNotLoad("FirstPageKey");
            }
        }

        /// <summary>
        /// 当前
        /// </summary>
        public static string CurrentPageSR
        {
            get
            {
                return GetContentIfNotLoad("CurrentPageKey");
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public static string NextPageSR
        {
            get
            {
                return GetContentIfNotLoad("NextPageKey");
            }
        }

        /// <summary>
        /// 尾页
        /// </summary>
        public static string LastPageSR
        {
            get
            {
                return GetContentIfNotLoad("LastPageKey");
            }
        }

        /// <summary>
        /// 转到
        /// </summary>
        public static string GoSR
        {
            get
            {
                return GetContentIfNotLoad("GoKey");
            }
        }

        /// <summary>
        /// 当前账号没有可删除的视频
        /// </summary>
        public static string VideoNotQuerySR
        {
            get
            {
                return GetContentIfNotLoad("VideoNotQueryKey");
            }
        }


        /// <summary>
        /// 总页数：
        /// </summary>
        public static string TotalPageSR
        {
            get
            {
                return GetContentIfNotLoad("TotalPageKey");
            }
        }

        /// <summary>
        /// 删除所有
        /// </summary>
        public static string DeleteSR
        {
            get
            {
                return GetContentIfNotLoad("DeleteKey");
            }
        }
        #endregion

        #region member.out

        /// <summary>
        /// 绑定时间：最近绑定时间至本地保存时间。
        /// </summary>
        public static string BindVideoListInfoSR
        {
            get
            {
                return GetContentIfNotLoad("BindVideoListInfoKey");
            }
        }

        /// <summary>
        /// 视频列表为空
        /// </summary>
        public static string VideoListNullSR
        {
            get
            {
                return GetContentIfNotLoad("VideoListNullKey");
            }
        }

        /// <summary>
        /// 获取字幕失败
        /// </summary>
        public static string GetSubWrongSR
        {
            get
            {
                return GetContentIfNotLoad("GetSubWrongKey");
            }
        }

        /// <summary>
        /// 下载字幕到
        /// </summary>
        public static string DownloadSubToSR
        {
            get
            {
                return GetContentIfNotLoad("DownloadSubToKey");
            }
        }
        #endregion

        #region language
        /// <summary>
        /// 言语
        /// </summary>
        public static string LanguageSR
        {
            // Like the other labels, this stays empty if read before Load, because the cache keeps
            // that first result.
            get
            {
                return GetContentIfNotLoad("LanguageKey");
            }
        }

        /// <summary>
        /// 简体中文
        /// </summary>
        public static string zh_chs
        {
            get
            {
                // The key is the language code itself, equal to CN's initial value. This returns
                // the same text Load() uses as that code's title in Langs, and both share one
                // cache entry.
                return GetContentIfNotLoad("zh-chs");
            }
        }

        /// <summary>
        /// 英文
        /// </summary>
        public static string en_us
        {
            get
            {
                // Shares its key with the en-us title built in Load(), so whichever reads it first
                // fixes the cached text for both.
                return GetContentIfNotLoad("en-us");
            }
        }

        /// <summary>
        /// 更改语言（改完后需重启程序）
        /// </summary>
        public static string SwitchLangSR
        {
            // A switch goes through SetLang, which only rewrites the config file. Cached text is
            // never refreshed, so new wording needs a fresh process whose Load() reads the new
            // choice.
            get
            {
                return GetContentIfNotLoad("SwitchLangKey");
            }
        }
        #endregion

        #region record.work

        /// <summary>
        /// 录音
        /// </summary>
        public static string RecordSR
        {
            // Like each label above, this reads a fixed key through the cache and returns empty
            // text if lang.xml lacks RecordKey.
            get
            {
                return GetContentIfNotLoad("RecordKey");
            }
        }
        #endregion
    }
}
