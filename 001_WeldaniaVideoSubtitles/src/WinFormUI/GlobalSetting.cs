/*
 * Holds the application's static settings: a version string, service endpoints, feature switches
 * and the playback volume. VersionNumber turns the four-part version into one integer the first
 * time it is read and caches it. Load and Save keep only Volume in "global.dat", a path resolved
 * against the current working directory. Load is a no-op when the file is missing.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class GlobalSetting
    {
        private static string _cfgFileName = "global.dat";
        internal const string Version = "1.3.0.46";
        internal static string AppName = "ZYZMT";
        private static int _versionNumber = 0;

        public static int VersionNumber
        {
            get
            {
                if (_versionNumber == 0)
                {

                    string[] list = Version.Split('.');
                    int ver1 = int.Parse(list[0]);
                    int ver2 = int.Parse(list[1]);
                    int ver3 = int.Parse(list[2]);
                    int ver4 = int.Parse(list[3]);
                    _versionNumber = ((((ver1 * 100) * 100)) * 1000 + (((ver2 * 100)) * 1000) + ver3 * 1000 + ver4);
                }

                return _versionNumber;
            }
        }
        internal static bool IsFirstRun = false;
        internal static string LogUrl = "http://telemetry.example/log.ashx";
        internal static string GetPwdUrl = "http://account.example/service.html?SERVERID=810043&language=zh";
        internal static string SignUpUrl = "http://account.example/service.html?SERVERID=810049&language=zh";
        internal static string SubApiUrl = "http://media.example:83/api-sub.ashx";
        internal static string ZYSpeechRecogUrl = "http://media.example:83/SpeakRecog.ashx";
        internal static string ZYOCRUrl = "http://media.example:83/recog.ashx";
        internal static string CheckUpdateUrl = "http://updates.example/caption/update.php";
        internal static string CheckUpdateUrl2 = "http://updates2.example/update.php";

        internal static bool EnableAutoSub = true;
        internal static bool UpdateAudioData = false;
        internal static bool IsLabVision = true;
        internal static bool IsPrisalixVision = false;
        internal static bool TopMost = false;
        internal static bool IsLocalVersion = false;
        public static int Volume = 80;

        public static void Load()
        {
            if (!File.Exists(_cfgFileName)) return;

            string[] lines = File.ReadAllLines(_cfgFileName);
            foreach (string line in lines)
            {
                // Lines must split into exactly two parts on ':'; lines with no colon or more than
                // one are ignored.
                string[] items = line.Split(':');
                if (items.Length != 2) continue;

                if (items[0] == "Volume")
                {
                    int value = 80;
                    // Non-numeric values leave Volume unchanged, and numbers are clamped to
                    // 0..100, so "150" gives 100.
                    if (int.TryParse(items[1].Trim(), out value))
                    {
                        value = Math.Max(0, value);
                        value = Math.Min(100, value);
                        Volume = value;
                    }
                }
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Volume:" + Volume.ToString());
            // The file is overwritten with the Volume line alone, so any other lines in it are
            // lost.
            File.WriteAllText(_cfgFileName, sb.ToString());
        }
    }
}
