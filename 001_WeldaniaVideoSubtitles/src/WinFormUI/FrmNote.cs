using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Borderless note in the middle of the screen that closes itself after the given time.
    /// </summary>
    public class FrmNote : Form
    {
        FrmNote(string message, int milliseconds)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.FromArgb(38, 63, 84);
            Size = new Size(320, 60);
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Microsoft YaHei", 10f) });
            // Timer.Interval must be positive, so zero or a negative time closes the note on the
            // first tick, after about 1 ms.
            var timer = new Timer { Interval = System.Math.Max(1, milliseconds) };
            // Stopped first so a later tick cannot call Close on the closing form again.
            timer.Tick += (s, e) => { timer.Stop(); Close(); };
            // Started on Shown rather than here, so the time counts from when the note appears.
            Shown += (s, e) => timer.Start();
            FormClosed += (s, e) => timer.Dispose();
        }

        public static void ShowDialog(string message, int milliseconds)
        {
            using (var note = new FrmNote(message, milliseconds))
                note.ShowDialog();
        }
    }
}
