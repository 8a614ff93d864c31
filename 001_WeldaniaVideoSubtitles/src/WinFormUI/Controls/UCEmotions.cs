using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// The emotions page of the side box: a click copies the emoticon, to be pasted into a barrage.
    /// </summary>
    public class UCEmotions : UserControl
    {
        static readonly string[] Emotions = { "(^_^)", "(T_T)", "(>_<)", "(^o^)/", "(=_=)", "(*^_^*)", "(o_O)", "(-_-)zzz", "orz", "233333", "666", "(╯°□°)╯" };

        public UCEmotions()
        {
            BackColor = Color.White;
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            foreach (string emotion in Emotions)
            {
                var btn = new Button { Text = emotion, Width = 100, Height = 32 };
                btn.Click += (s, e) => Clipboard.SetText(emotion);
                panel.Controls.Add(btn);
            }
            Controls.Add(panel);
        }
    }
}
