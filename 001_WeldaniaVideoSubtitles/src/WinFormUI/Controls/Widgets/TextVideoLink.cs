using Weldania.Controls;
using Weldania.Video.Subtitles.Serialize;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    /// <summary>
    /// Text here hides VideoLink.Text and is a separate property, so Serialize never reads it.
    /// </summary>
    public class TextVideoLink : VideoLink
    {
        public string Text { get; set; }
        public override void Draw(System.Drawing.Graphics g)
        {
            base.Draw(g);


        }

    }
}
