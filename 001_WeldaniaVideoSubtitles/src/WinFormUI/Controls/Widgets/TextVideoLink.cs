using Weldania.Controls;
using Weldania.Video.Subtitles.Serialize;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    /// <summary>
    /// Text here forwards to VideoLink.Text, so Serialize reads the same value.
    /// </summary>
    public class TextVideoLink : VideoLink
    {
        public new string Text { get { return base.Text; } set { base.Text = value; } }
        public override void Draw(System.Drawing.Graphics g)
        {
            base.Draw(g);


        }

    }
}
