/*
 * Opens a media file only to read its frame size. When there is no video stream, it returns the
 * default 480 width and 640 height with ContainsVideoStream false.
 */
using Weldania.Video.Subtitles.WinFormUI.Language;
using System.Windows.Forms;
using Weldania.Media.IO;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 媒体文件信息
    /// </summary>
    public class MediaFileInfo
    {
        /// <summary>
        /// 缺省视频宽
        /// </summary>
        internal static int DefaultFrameWidth = 480;
        /// <summary>
        /// 缺省视频高
        /// </summary>
        internal static int DefaultFramwHeight = 640;

        /// <summary>
        /// 视频宽
        /// </summary>
        public int Width { get; set; } 
        /// <summary>
        /// 视频高
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 是否包含视频流
        /// </summary>
        public bool ContainsVideoStream { get; set; }

        /// <summary>
        /// 从文件读取媒体信息
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static MediaFileInfo CreateFrom(string filePath)
        {
            // Errors from opening the file propagate; the using block disposes the media on every
            // return path.
            using (MediaFile media =new MediaFile(filePath))
            {
                MediaFileInfo result = new MediaFileInfo();
                // Defaults are set first so that audio-only files still get a usable size.
                result.Width = DefaultFrameWidth;
                result.Height = DefaultFramwHeight;
                if (media.VideoStream != null)
                {
                    result.ContainsVideoStream = true;
                    result.Width = media.VideoStream.Width;
                    result.Height = media.VideoStream.Height;
                }
                return result;
            }
        }
    }
}
