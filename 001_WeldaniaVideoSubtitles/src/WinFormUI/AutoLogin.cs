using System.IO;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Keeps the account for automatic sign-in as "account|password" in autologin.dat in the
    /// working directory, beside global.dat.
    /// </summary>
    public static class AutoLogin
    {
        const string FileName = "autologin.dat";

        /// <summary>
        /// The kept "account|password", or null when nothing is kept.
        /// </summary>
        public static string GetInfo()
        {
            return File.Exists(FileName) ? File.ReadAllText(FileName).Trim() : null;
        }

        /// <summary>
        /// Kept by the sign-in form when the user asks to be signed in automatically.
        /// </summary>
        public static void Save(string account, string pwd)
        {
            File.WriteAllText(FileName, account + "|" + pwd);
        }

        /// <summary>
        /// Dropped when the user signs in with automatic sign-in unticked.
        /// </summary>
        public static void Clear()
        {
            File.Delete(FileName);
        }
    }
}
