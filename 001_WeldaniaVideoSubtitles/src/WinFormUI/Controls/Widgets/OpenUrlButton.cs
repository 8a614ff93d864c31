/*
 * A clickable widget that paints the icon_enter resource stretched over its bounds. Releasing the
 * left mouse button over it invokes the OnClick callback, and the widget opens nothing by itself.
 */
using Weldania.Controls;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Properties;
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI.Controls.Widgets
{
    public class OpenUrlButton : DisplayObject
    {
        public TAction OnClick { get; set; }

        public OpenUrlButton()
        {
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                // OnClick is optional, and with none assigned a click does nothing.
                if (OnClick != null) OnClick();
            }

        }

        protected override void DrawBackground(Graphics g)
        {
            var img = Resources.icon_enter;

            g.DrawImage(img, new Rectangle(0, 0, (int)Width, (int)Height));
        }

    }
}
