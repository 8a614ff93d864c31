/*
 * Draws the current subtitle's text onto a video frame bitmap in place, inside the style's safe
 * region for that bitmap's size. NeedRender reports whether Render would draw anything, leaving
 * out the bitmap check.
 */
using Weldania.Video.Subtitles.Serialize;
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI
{
    class SubtitleRenderContext
    {       
        internal bool IsEnabled { get; set; }
        internal SubtitleInfo Subtitle { get; set; }
        internal string SubMode { get; set; }
        internal SubtitleStyle SubStyle { get; set; }
       
        public SubtitleRenderContext()
        {
            SubStyle = new SubtitleStyle();
            SubMode = "11";
        }

        internal bool NeedRender
        {
            get { return IsEnabled && Subtitle != null; }
        }
        internal void Render(Bitmap bmp)
        {
            if (!IsEnabled || bmp == null || Subtitle == null) 
                return;
            SubtitleStyle ss = SubStyle;
            // A null SubStyle falls back to the shared default style rather than skipping the
            // draw.
            if (ss == null) ss = SubtitleStyle.DefaultStyle;
            string text = Subtitle.GetText(SubMode);
            Rectangle rect = ss.GetSafeRegion(bmp.Width, bmp.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                GraphicsHelper.DrawString(g, text, rect, ss, false);
            }
        }
    }
}
