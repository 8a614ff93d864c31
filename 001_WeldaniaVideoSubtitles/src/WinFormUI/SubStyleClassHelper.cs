/*
 * Extension methods that check a subtitle style against the video open in the session, and put a
 * copy of a style into a video when it matches by Id. The set overload walks its styles and stops
 * at the first one whose Id matches the video's current style.
 */
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Language;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public static class SubStyleClassHelper
    {
        public static bool CheckMarginForCurrentVideo(this SubtitleStyle style)
        {
            // With no video open there is nothing to measure against, so any style passes.
            if (AccountSession.Instance.Video == null) return true;
            MediaFileInfo info = MediaFileInfo.CreateFrom(AccountSession.Instance.Video.VideoPath);
            var rect = style.GetSafeRegion(info.Width, info.Height);
            // The region is computed at the video file's own pixel size, and it must be at least
            // 10 pixels in each direction.
            if (rect.Width < 10)
            {
                FrmMessageBox.Show("左右边距太大，不能应用于本视频", false);
                return false;
            }
            if (rect.Height < 10)
            {
                FrmMessageBox.Show("上下边距太大，不能应用于本视频", false);
                return false;
            }
            return true;
        }

        public static bool Synchronize(this SubtitleStyle style, VideoData video)
        {
            // Only a video whose current style has the same Id is updated; otherwise nothing
            // changes and false comes back.
            if (video == null || video.SubStyle == null || video.SubStyle.Id != style.Id)
                return false;
            video.SubStyle = style.Clone() as SubtitleStyle;
            return true;
        }

        public static bool Synchronize(this SubStyleSet styleList, VideoData video)
        {
            if (styleList.Styles == null)
                return false;
            foreach (var item in styleList.Styles)
            {
                if (item.Synchronize(video))
                    return true;
            }
            return false;
        }
    }
}
