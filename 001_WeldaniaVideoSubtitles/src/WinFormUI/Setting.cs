/*
 * Holds process-wide configuration as static fields: build identity, service endpoints, feature
 * switches, UI colours and layout constants, display strings and shared text formats. Load reads a
 * colon-separated key file over the defaults and Save writes the same keys back, so only volume,
 * shortcut keys, video type and the service keys survive a restart. The sound view width changes
 * only by factors of two between fixed limits, and VersionNumber turns the dotted version into one
 * integer for update queries.
 */
using Weldania.Image;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Plain mutable fields with defaults; one shared instance lives in Setting.AutoSubParams, so a
    /// change there affects every reader.
    /// </summary>
    public class AutoSubDetectParams
    {
        public double Threshold = 0.0025;

        public double SplitTimeSpanMS = 300;

        public double HeadExtendMS = 200;
        public double TailExtendMS = 300;
        /// <summary>
        /// 最大秒数
        /// </summary>
        public double MaxDurationSeconds = 5;
    }
    public class Setting
    {
        internal const string Version = "2.0.0.03";

        internal static string Note1;
        internal static string Note2;
        internal static string Note3;
        internal static string Note4;
        internal static string Note5;

        internal static string Url1;
        internal static string Url2;
        internal static string Url3;
        internal static string Url4;
        internal static string Url5;

        public static int VersionNumber
        {
            get
            {
                // Zero means not yet computed; the result is then cached.
                if (_versionNumber == 0)
                {
                    string[] split = Version.Split('.');
                    int v1 = int.Parse(split[0]);
                    int v2 = int.Parse(split[1]);
                    int v3 = int.Parse(split[2]);
                    int v4 = int.Parse(split[3]);
                    _versionNumber = v1 * 100 * 100 * 1000 + v2 * 100 * 1000 + v3 * 1000 + v4;
                }
                return _versionNumber;
            }
        }

        /// <summary>
        /// A relative name, so the file is read and written in the current working directory.
        /// </summary>
        private static string _cfgFileName = "global.dat";
        
        /// <summary>
        /// Sent as the app parameter of both update queries.
        /// </summary>
        internal static string AppName = "ZYZMT"; 
        static int _versionNumber = 0;
        internal static bool IsFirstRun = false;      
        /// <summary>
        /// Endpoint defaults; CheckUpdate parses server values into its own fields, separate from
        /// these.
        /// </summary>
        internal static string LogUrl = "http://stat.subtitles.example/log.ashx";

        internal static string GetPwdUrl =  "http://www.account.example/service.html?SERVERID=810043&language=zh";
        internal static string GetPwdUrlZh = "https://cat.account.example/ucenter/forget?systemId=12&locale=zh&service=https%3A%2F%2Fcat.account.example%2Fauth%3Flocale%3Dzh%26t%3D0";
        internal static string GetPwdUrlEn = "https://cat.account.example/ucenter/forget?systemId=12&locale=en&service=https%3A%2F%2Fcat.account.example%2Fauth%3Flocale%3Dzh%26t%3D0";

        internal static string SignUpUrlZh = "https://cat.account.example/ucenter/regist?locale=zh";
        internal static string SignUpUrlEn = "https://cat.account.example/ucenter/regist?locale=en";
        internal static string SignUpUrl = "https://cat.account.example/ucenter/regist?locale=zh";

        internal static string SubApiUrl = "http://video.service.example:83/api-sub.ashx";
        internal static string ZYSpeechRecogUrl = "http://video.service.example:83/SpeakRecog.ashx";
        internal static string ZYOCRUrl = "http://video.service.example:83/recog.ashx";


        /// <summary>
        /// CheckUpdate asks this URL first and CheckUpdateUrl2 only when the first reply is empty.
        /// </summary>
        internal static string CheckUpdateUrl = "http://online.meeting.example/caption/update.php";
        internal static string ImageQueryUrl = "http://recog.subtitles.example/api/recog";

        internal static string CheckUpdateUrl2 = "http://zmt.subtitles.example/update.php";
        internal static string ADUrl = "http://zmt.subtitles.example/ad.php?file=";
        internal static string UploadADUrl = "http://zmt.subtitles.example/upload_ad.php?file=";

        
        internal static bool EnableAutoSub = true;
        internal static bool UpdateAudioData = false;
        internal static double DefaultVideoLinkDuration = 3;

        internal static string VideoLinksApiBasePath = "http://videolinks.subtitles.example:5000/api/";
        internal static bool EnableAD = false;


        
  
        internal static bool IsLoadVideoObjs = false;
        internal static bool LogDebugInfo = false;


        internal static bool IsDoubleEngineEnabledInPlayerVersion = true;        
        internal static bool IsLabVision = false;
        internal static bool IsVideoLinkEnabled = false;
        internal static bool IsPrisalixVision = true;
        internal static bool IsEngineOptionEnabled = true;
        internal static bool UseEngineLocalSetted = false;
        internal static bool IsTeamworkEnable = true;

        internal static bool AutoSub_UseCloudCache = false;

        internal static bool TopMost = false;
        internal static bool ShowADEditItems = false;        
        internal static bool IsLocalVersion = false;
        internal static bool IsProVersionRealtimePreviewEnabled = true;
        internal static bool IsInfoCenterPanelVisible = false;

        public const int SoundSampleRate = 100;
        private static string _shorcutKeys = null;

        /// <summary>
        /// These and the MS keys below can be replaced by Load and are written back by Save.
        /// </summary>
        internal static string GoogleClient_id = "YOUR_GOOGLE_CLIENT_ID";
        internal static string GoogleClient_secret = "YOUR_GOOGLE_CLIENT_SECRET";
        internal static string GoogleRefresh_token = "YOUR_GOOGLE_REFRESH_TOKEN";

        internal static string MS_Id1 = "YOUR_MS_KEY_1";
        internal static string MS_Id2 = "YOUR_MS_KEY_2";
        internal static string MS_Id3 = "YOUR_MS_KEY_3";
        internal static string MS_Id4 = "YOUR_MS_KEY_4";

        internal static UCComboSurface.SubDisplayMode PlayerSubDisplayMode = UCComboSurface.SubDisplayMode.Overlay;


        /// <summary>
        /// Load clamps a parsed value into 0 to 100; 150 becomes 100 and -5 becomes 0.
        /// </summary>
        public static int Volume = 80;
        public static Color ThemeColor = Color.FromArgb(255, 38, 63, 84);
        public static Color DeepThemeColor = Color.FromArgb(255, 44, 60, 75);
        /// <summary>
        /// Width of the sound view in seconds, kept between 5 and 640 by the zoom methods.
        /// </summary>
        public static int SoundWindowWidthBySeconds = 20;

        /// <summary>
        /// This and DefaultFontFamily read the same SR name once, at type initialization.
        /// </summary>
        public static string DefaultFontName = SR.DefaultFontNameSR;
        public static float DefaultFontSize = 11;
        

        
        
        
        
        internal static int IndexUriBoxOffset = -20; 
        
        /// <summary>
        /// Same 1000 reference width that BarrageSet.Layout uses as a literal.
        /// </summary>
        public const float DefaultFrameWidth = 1000;
        /// <summary>
        /// Built during static initialization, so a family name that cannot be found makes first
        /// use of Setting fail with a TypeInitializationException.
        /// </summary>
        public static FontFamily DefaultFontFamily = new FontFamily(SR.DefaultFontNameSR);
        public const float FontSizeRatio = 0.024f;
        /// <summary>
        /// Shared StringFormat instances; changing one alters text layout for every user of it.
        /// </summary>
        public static StringFormat DefaultBarragesFontFormat = CreateDefaultBarragesStringFormat();
        public static StringFormat DefaultSubFontFotmat = CreateDefaultSubtitleFormat();

        public static Color SubEditorDeepBgColor = Color.FromArgb(38, 63, 84);
        public static Color SubEditorLightBgColor = Color.FromArgb(241, 241, 241);


        /// <summary>
        /// Concatenated once at type initialization, so these keep the SR text of that moment.
        /// </summary>
        public static string MsgEnablePatMode = SR.StartSR + SR.PatModeSR;
        public static string MsgClosePatMode = SR.CloseSR + SR.PatModeSR;
        public static string MsgFirstEnablePatMode = SR.StartSR + SR.PatModeSR + "," + SR.PatInfoSR;
        internal static Color ClipHighLightBackColor = Color.FromArgb(119, 153, 184);
        internal static string AutoSubMode = "NONE";

        /// <summary>
        /// File dialog filter syntax: a description, a bar, then semicolon-separated patterns.
        /// </summary>
        internal static string VideoFileFilter = SR.VideoFilesSR + "|*.avi;*.mp4;*.flv;*.f4v;*.rmvb;*.mpeg;*.rm;*.mpg;*.mkv;*.mov;*.ts;*.m2ts;*.m2t";
        internal static string MediaFileFilter = SR.MediaFilesSR + "|*.avi;*.mp4;*.flv;*.mp3;*.f4v;*.rmvb;*.mpeg;*.rm;*.mpg;*.mkv;*.mov;*.ts;*.m2ts;*.m2t;*.mp3;*.wav;*.ogg";
        internal static string SubtitleFilter = SR.SubFilesSR + "|*.srt;*.ass";
        internal static AutoSubDetectParams AutoSubParams = new AutoSubDetectParams();

        internal const int InfoCenterHeaderHeight = 46;
        internal const int InfoCenterRowHeight = 42;

        internal static int MessageCapacity = 36;

        internal const int TaskSegmentEditor_NumColumnWidth = 40;
        internal const int TaskSegmentEditor_TimeColumnWidth = 160;
        internal const int TaskSegmentEditor_CmdColumnWidth = 60; 
        /// <summary>
        /// Always the opposite of IsInfoCenterPanelVisible; it has no storage of its own.
        /// </summary>
        internal static bool IsSubStylePanelVisible { get { return !IsInfoCenterPanelVisible; } }
        /// <summary>
        /// A missing file leaves every default in place. Each line is split on every colon and used
        /// only when it yields exactly two parts, so ms1:a:b is skipped. Keys must match exactly
        /// and are not trimmed; values are trimmed; unknown keys are ignored.
        /// </summary>
        public static void Load()
        {
            if (!File.Exists(_cfgFileName)) return;
            string[] lines = File.ReadAllLines(_cfgFileName);
            foreach (string line in lines)
            {
                string[] pair = line.Split(':');
                if(pair.Length == 2)
                {
                    if (pair[0] == "Volume")
                    {
                        int v = 80;
                        // An unparsable volume keeps the current value.
                        if (int.TryParse(pair[1].Trim(), out v))
                        {
                            v = Math.Max(0, v);
                            v = Math.Min(100, v);
                            Volume = v;
                        }
                    }                    
                    if (pair[0] == "ShortcutKeys")
                    {
                        // Save writes null as an empty value, so after a round trip this becomes
                        // the empty string; ShortcutKeyArray treats both alike.
                        ShorcutKeys = pair[1].Trim();
                    }  
                    if (pair[0] == "ExportedVideoType")
                    {
                        ExportedVideoType = pair[1].Trim();
                    }
                    if (pair[0] == "ms1")
                    {
                        MS_Id1 = pair[1].Trim();
                    }
                    if (pair[0] == "ms2")
                    {
                        MS_Id2 = pair[1].Trim();
                    }
                    if (pair[0] == "ms3")
                    {
                        MS_Id3 = pair[1].Trim();
                    }
                    if (pair[0] == "ms4")
                    {
                        MS_Id4 = pair[1].Trim();
                    }
                    if (pair[0] == "gid")
                    {
                        GoogleClient_id = pair[1].Trim();
                    }
                    if (pair[0] == "gsecret")
                    {
                        GoogleClient_secret = pair[1].Trim();
                    }
                    if (pair[0] == "grefresh")
                    {
                        GoogleRefresh_token = pair[1].Trim();
                    }                   
                }
            }            
        }
        /// <summary>
        /// Overwrites the whole file with the keys Load reads; a value containing a colon is
        /// written but skipped on the next Load.
        /// </summary>
        public static void Save()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Volume:" + Volume.ToString());            
            builder.AppendLine("ShortcutKeys:" + ShorcutKeys);
            builder.AppendLine("ExportedVideoType:" + ExportedVideoType);
            builder.AppendLine("ms1:" + MS_Id1);
            builder.AppendLine("ms2:" + MS_Id2);
            builder.AppendLine("ms3:" + MS_Id3);
            builder.AppendLine("ms4:" + MS_Id4);
            builder.AppendLine("gid:" + GoogleClient_id);
            builder.AppendLine("gsecret:" + GoogleClient_secret);
            builder.AppendLine("grefresh:" + GoogleRefresh_token);

            File.WriteAllText(_cfgFileName, builder.ToString());
        }
        /// <summary>
        /// Halves with integer division and stops at 5: 20 gives 10, 15 gives 7, and 5 stays 5 and
        /// returns false.
        /// </summary>
        public static bool ZoomInSoundDisplay()
        {
            int v = SoundWindowWidthBySeconds / 2;
            if (v < 5) v = 5; 
            if (v != SoundWindowWidthBySeconds)
            {
                SoundWindowWidthBySeconds = v;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Doubles up to 640: 20 gives 40, 400 is capped at 640, and 640 returns false.
        /// </summary>
        public static bool ZoomOutSoundDisplay()
        {
            int v = SoundWindowWidthBySeconds * 2;
            if (v > 640) v = 640;
            if (v != SoundWindowWidthBySeconds)
            {
                SoundWindowWidthBySeconds = v;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Alpha is dropped.
        /// </summary>
        public static Rgb24 ConvertToRgb24(Color color)
        {
            return new Rgb24(color.R, color.G, color.B);           
        }     
        /// <summary>
        /// Alias for SubApiUrl, so it follows any change to that field.
        /// </summary>
        public static string Server
        {
            get
            {
                return Setting.SubApiUrl;
            }
        }  

        public static string ShorcutKeys
        {
            get
            {
                return _shorcutKeys;
            }
            set
            {
                _shorcutKeys = value;
            }
        }
        public static string ExportedVideoType {get;set;}
        /// <summary>
        /// Null for a null or empty value; otherwise a new array on each read, split at semicolons
        /// without trimming.
        /// </summary>
        public static string[] ShortcutKeyArray
        {
            get
            { 
                if (string.IsNullOrEmpty(ShorcutKeys)) return null;
                else return ShorcutKeys.Split(';');
                
            }
        }
        private static StringFormat CreateDefaultBarragesStringFormat()
        {
            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;
            fmt.LineAlignment = StringAlignment.Center;
            return fmt;
        }
        /// <summary>
        /// Subtitles sit bottom-centre, while barrages above are centred both ways.
        /// </summary>
        private static StringFormat CreateDefaultSubtitleFormat()
        {
            StringFormat fmt = new StringFormat();
            fmt.Alignment = StringAlignment.Center;
            fmt.LineAlignment = StringAlignment.Far;
            return fmt;
        }
    }
}
