/*
 * Paints a fixed instruction text, centred in white, on a control that may have a transparent
 * background, with a hand cursor so it reads as clickable.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Translucent hint laid over the waveform telling how a subtitle is added there.
    /// </summary>
    public class UCAddSubNote : Control
    {
        public UCAddSubNote()
        {
            // UserPaint with double buffering and ResizeRedraw repaints the centred text whole,
            // without flicker, whenever the size changes.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            Cursor = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            using (var font = new Font("Microsoft YaHei", 11f))
                e.Graphics.DrawString("暂停时在波形上按住鼠标拖动添加字幕，播放时按空格键开始、再按结束", font, Brushes.White, ClientRectangle, sf);
        }
    }
}
