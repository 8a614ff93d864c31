/*
 * Static WinForms helpers: a gate that makes sure the account session is online, and GDI+ drawing
 * routines for rounded outlines and divider lines.
 */
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI.Forms;
using Weldania.Utils;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class UIHelper
    {
        /// <summary>
        /// Returns true at once when the session is online. Otherwise it shows a modal login form
        /// titled with msg and returns true only for DialogResult.OK; IsOnline is not checked again
        /// afterwards.
        /// </summary>
        public static bool EnsureLogin(string msg)
        {
            if (!AccountSession.Instance.IsOnline)
            {
                // The using block disposes the form after the modal dialog closes, on every path.
                using (FrmAccount frmLogin = new FrmAccount())
                {
                    frmLogin.Text = msg;
                    frmLogin.Session = AccountSession.Instance;
                    if (frmLogin.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a closed outline from four quarter-circle arcs, each in a square of side 2 ×
        /// cornerRadius, joined by straight edges. Arcs start at 180° (top-left), 270°, 0° and 90°,
        /// so the path runs clockwise. The caller owns the returned path and must dispose it.
        /// </summary>
        public static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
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
            // CloseFigure joins the last left edge back to the first arc.
            roundedRect.CloseFigure();
            return roundedRect;
        }

        /// <summary>
        /// Draws two adjacent one-pixel lines, dark at y and light at y + 1, from margin to width −
        /// margin, which reads as an engraved groove.
        /// </summary>
        public static void DrawThemeShadowLine(Graphics g, int y, int width, int margin)
        {
            var dark = Color.FromArgb(46, 64, 81);
            var light = Color.FromArgb(88, 111, 131);

            // The brushes exist only to build the pens; all four objects are disposed when drawing
            // ends.
            using (SolidBrush dk = new SolidBrush(dark))
            using (SolidBrush lt = new SolidBrush(light))
            using (Pen pen = new Pen(dk))
            using (Pen pen2 = new Pen(lt))
            {
                g.DrawLine(pen, new Point(margin, y), new Point(width - margin, y));
                g.DrawLine(pen2, new Point(margin, y + 1), new Point(width - margin, y + 1));
            }
        }

        public static void DrawTimeEditorBox(Graphics g, Control ui, Pen pen, int cornerSize = 2)
        {
            // Grows the control's bounds by cornerSize on every side in parent coordinates, so g
            // must belong to the parent. For example, a control at (10,20) sized 80×24 with
            // cornerSize 2 gives (8,18,84,28).
            Rectangle rect = new Rectangle(ui.Location.X - cornerSize, ui.Location.Y - cornerSize, ui.Width + (cornerSize * 2), ui.Height + (cornerSize * 2));
            GraphicsPath path = FormHelper.CreateRoundedRectanglePath(rect, cornerSize);
            g.DrawPath(pen, path);
        }
    }
}
