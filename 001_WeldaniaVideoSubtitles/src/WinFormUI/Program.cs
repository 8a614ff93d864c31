/*
 * Entry point for the app. It installs two message filters and loads the language strings. It
 * exits with a message if loading fails or HasMultiProcesses reports true, and otherwise runs
 * FrmMain, which is kept in MainUI.
 */
using System;
using System.Windows.Forms;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    internal static class Program
    {
        internal static FrmMain MainUI;

		[STAThread]
        static void Main(string[] argv)
        {
            Application.SetCompatibleTextRenderingDefault(false);

            var mouseHandler = new GlobalMouseHandler();
            Application.AddMessageFilter(mouseHandler);
            Application.AddMessageFilter(ElevatedDragDropManager.Instance);

            // Load must come before any use of Language.SR text, including the message below; if
            // it fails, the error is logged and shown, then Main exits.
            try
            {
                Language.SR.Load();
            }
            catch (Exception e)
            {
                Log.Save(e);
                FrmMessageBox.Show(e.Message, false);

                return;
            }

            if (CommonHelper.HasMultiProcesses())
            {
                FrmMessageBox.Show(Language.SR.ProgramRunningSR + "\n"
                    + Language.SR.RepetitiveProgramSR, false);

                return;
            }

            var frmMain = new FrmMain(false);
            MainUI = frmMain;

            // Exactly one argument becomes the video to open; any other count is ignored.
            if (argv.Length == 1) frmMain.DefaultVideoPath = argv[0];

            Application.Run(frmMain);
        }
    }
}
