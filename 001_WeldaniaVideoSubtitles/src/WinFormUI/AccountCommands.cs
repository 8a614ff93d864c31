using System;
using System.Threading;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Account jobs of the main window: what it runs once shown, and the user menu's user info.
    /// </summary>
    public static class AccountCommands
    {
        /// <summary>
        /// Fetches the remote settings (a server message pops up over Program.MainUI), then signs in
        /// automatically when chosen and logs the start, off the UI thread. Call once the main
        /// window is shown.
        /// </summary>
        public static void Start()
        {
            AccountSession.CheckUpdate();
            new Thread(() =>
            {
                try
                {
                    AccountSession.Instance.AutoLogin();
                }
                catch (Exception e)
                {
                    Log.Save(e);
                }
                AccountSession.WebLog("Start");
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The signed-in account; when signed out the sign-in form comes first.
        /// </summary>
        public static void ShowMyInfo()
        {
            if (!UIHelper.EnsureLogin(SR.MemberLogSR)) return;
            FrmMessageBox.Show(SR.AccountSR + ": " + AccountSession.Instance.AccountTitle, SR.UserInfoSR, MessageBoxButtons.OK);
        }
    }
}
