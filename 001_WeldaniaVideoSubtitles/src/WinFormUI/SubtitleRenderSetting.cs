/*
 * Font size, name, alignment and colour used when drawing subtitle text.
 */
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class SubtitleRenderSetting
    {
        public float FontSize;
        public string FontName;
        public string FontAlign;
        public Color FontColor;
    }
}
