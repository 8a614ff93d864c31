using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// The share page of the side box: a recommendation of the program to copy and pass on.
    /// </summary>
    public class UCShare : UserControl
    {
        readonly TextBox _tbText = new TextBox { Dock = DockStyle.Fill, Multiline = true };

        public UCShare()
        {
            BackColor = Color.White;
            var btnCopy = new Button { Text = "复制", Dock = DockStyle.Bottom, Height = 30 };
            btnCopy.Click += (s, e) => Clipboard.SetText(_tbText.Text);
            Controls.Add(_tbText);
            Controls.Add(btnCopy);
            VisibleChanged += (s, e) =>
            {
                if (Visible && _tbText.TextLength == 0 && AccountSession.Instance != null)
                    _tbText.Text = string.Format("我在用 {0} 看视频：实时字幕、弹幕和视频标注，一起来看吧！", AccountSession.Instance.ExeName);
            };
        }
    }
}
