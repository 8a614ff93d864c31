/*
 * WinForms helpers: a modal open-file dialog that hands the chosen path to a callback, three
 * wrappers that only supply a default filter for image, video or subtitle files before delegating
 * to OpenFile, and a builder for a rounded-rectangle outline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System.Drawing.Drawing2D;

namespace Weldania.Video.Subtitles.WinFormUI
{
    internal class FormHelper
    {

        /// <summary>
        /// The callback runs only when the user confirms with OK; cancelling does nothing. The
        /// filter uses the dialog's "description|pattern" form and defaults to all files.
        /// </summary>
        internal static void OpenFile(Form element, Action<string> callbackOnFilePath, string filter = "")
        {
            string path = null;
            OpenFileDialog openDialog = new OpenFileDialog();
            if (string.IsNullOrEmpty(filter))
            {
                filter = SR.AllFilesSR + "|*.*";
            }
            openDialog.Filter = filter;

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                path = openDialog.FileName;
            }
            if (path != null) 
            {
                if (callbackOnFilePath != null)
                    callbackOnFilePath(path);
            }
        }

        internal static void OpenImageFile(Form element, Action<string> callbackOnFilePath, string filter = "")
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter =  SR.ImageFilesSR + "|*.bmp;*.jpg;*.gif;*.png";

            }
            FormHelper.OpenFile(element, callbackOnFilePath, filter);
        }

        internal static void OpenVideoFile(Form element, Action<string> callbackOnFilePath, string filter = "")
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = SR.VideoFilesSR + "|*.avi;*.mp4;*.flv;*.f4v;*.mov;*mkv;*.rmvb;*wmv";
            }
            FormHelper.OpenFile(element, callbackOnFilePath, filter);
        }

        internal static void OpenSubFile(Form element, Action<string> callbackOnFilePath, string filter = "")
        {
            if (string.IsNullOrEmpty(filter))
            {
                filter = SR.SubFilesSR + "|*.srt;*.ass";
            }
            FormHelper.OpenFile(element, callbackOnFilePath, filter);
        }

        /// <summary>
        /// Traces the outline clockwise from the top-left corner: each corner is a quarter arc of
        /// diameter cornerRadius * 2, starting at 180, 270, 0 and 90 degrees, joined by straight
        /// edges, and CloseFigure seals the last gap. The returned GraphicsPath is new, and the
        /// caller owns and disposes it.
        /// </summary>
        internal static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            GraphicsPath roundedRect = new GraphicsPath();
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y + rect.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
            roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            roundedRect.AddArc(rect.X, rect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
            roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            roundedRect.CloseFigure();
            return roundedRect;
        }


    }
}
