/*
 * Holds a matched VideoData and how it was matched, and derives the UI text from them. This
 * includes a label for the match kind and an action name. The action is Open when the matched
 * video path exists on disk and ReBind otherwise, with an optional WinForms access-key suffix.
 */
using Weldania.Video.Subtitles.WinFormUI.Language;
using Weldania.Video.Subtitles.Serialize;
using System.IO;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 视频匹配结果
    /// </summary>
    public class VideoMatchResult
    {
        public VideoData Match;
        public VideoMatchType MatchType;

        /// <summary>
        /// 需要用户确认
        /// </summary>
        /// <returns></returns>
        public bool NeedConfirm()
        {
            // Confirmation is needed only when there is a match and its kind is not None.
            return Match != null && MatchType != VideoMatchType.None;
        }

        /// <summary>
        /// 获取匹配类型的强力文本
        /// </summary>
        /// <returns></returns>
        public string GetMatchTypeString()
        {
            if (MatchType == VideoMatchType.ByFileName)
                return SR.SameNameSR;
            else if (MatchType == VideoMatchType.ByFileHash)
                return SR.SameContentSR;
            else
                return string.Empty;
        }

        /// <summary>
        /// Match must not be null; File.Exists returns false for a null or empty VideoPath.
        /// </summary>
        public bool HasLocalVideo()
        {
            return File.Exists(Match.VideoPath);
        }

        /// <summary>
        /// 获取打开动作名称
        /// </summary>
        /// <returns></returns>
        public string GetOpenActionName(bool includeHotKey = false)
        {
            string str = string.Empty;
            if (Match != null)
            {
                if (this.HasLocalVideo())
                {
                    if (includeHotKey)
                    {
                        // The "&O" suffix makes Alt+O the access key on WinForms menus and
                        // buttons, and "&B" below does the same for B.
                        str = SR.OpenSR + "(&O)";                      
                    }
                    else
                    {
                        str = SR.OpenSR;
                    }
                }
                else
                {
                    if (includeHotKey)
                    {
                        str = SR.ReBindSR + "(&B)";
                    }
                    else
                    {
                        str = SR.ReBindSR;
                    }
                }
            }
            // Empty when there is no match.
            return str;
        }

        public enum VideoMatchType
        {
            /// <summary>
            /// 无（当没有匹配时）
            /// </summary>
            None,
            /// <summary>
            /// 按文件名匹配
            /// </summary>
            ByFileName,
            /// <summary>
            /// 按文件内容（哈希）匹配 （这个是最强的）
            /// </summary>
            ByFileHash,
        }
    }
}
