/*
 * Provides a borderless popup window with its own title strip, close and minimize picture buttons,
 * a painted border and a collapsed mode. Pressing minimize saves this window's place, size, colour
 * and opacity, hides the main form, shrinks this window to a half-transparent 28×28 square near
 * the right edge of the primary screen and starts an external process. RecoverLayout undoes all of
 * that and kills the started processes; it runs on Activated and FormClosing, so clicking the
 * small square restores it. A subclass can register a BackgroundWorker with BindWorker so that
 * closing stops it, unless WillBeMinimized is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace Weldania.Video.Subtitles.WinFormUI.FlatUI
{
    public partial class BasePopupForm : Form
    {
        /// <summary>
        /// Lock shared by boxMin_Click, which adds started processes, and RecoverLayout, which
        /// kills and clears them.
        /// </summary>
        private object ProcessSync = new object();
        private List<Process> PendingProcess = new List<Process>();
        protected BackgroundWorker bindingWorker;
        /// <summary>
        /// Width and height are stored in a Point (X = width, Y = height) just before collapsing,
        /// and RecoverLayout restores them from here.
        /// </summary>
        private Point LastLocation;
        private Point LastWinSize;

        private Point LastMainLocation;
        private Point LastMainWinSize;

        private Color LastBackColor;
        private double LastAlpha;

        public Color ContentBgColor = Color.FromArgb(0xf3, 0xf3, 0xf3);
        public Color LeftGridBgColor = Color.FromArgb(0x37, 0x44, 0x3f);
        public Color TopGridBgColor = Color.FromArgb(0xff, 0xff, 0xff);

        public int ContentPanddingLeft = 0;
        public int ContentPanddingTop = 0;

        /// <summary>
        /// True while collapsed. It makes a second minimize click do nothing and makes
        /// RecoverLayout return at once for a window that was never collapsed.
        /// </summary>
        private bool IsMin = false;

        protected Thread workThread = null;

        /// <summary>
        /// While true, CloseWorker returns at once, so a bound worker is left running through
        /// closing; RecoverNormal sets it back to false.
        /// </summary>
        protected bool WillBeMinimized = false;

        public BasePopupForm()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            // This is the opacity that boxMin_Click saves into LastAlpha and that RecoverLayout
            // restores.
            this.Opacity = 1.0;//背景图片透明度(0-1范围)
            this.TopMost = Setting.TopMost;
        }

        public void RecoverNormal()
        {
            this.WillBeMinimized = false;
        }
        /// <summary>
        /// 显示窗口
        /// </summary>
        public DialogResult PopUp()
        {
            // Modal: returns only after the window closes, passing on ShowDialog's result.
            DialogResult res = this.ShowDialog();
            return res;
        }

        public void HideCmdButtons()
        {
            this.btnMin.Visible = false;
            this.btnClose.Visible = false;
        }

        public void HideMinButtons()
        {
            this.btnMin.Visible = false;
        }

        private void BasePopupForm_Load(object sender, EventArgs e)
        {
            // The title label copies Text once at load, so later changes to Text do not reach
            // lbTitle.
            this.lbTitle.Text = this.Text;
            this.LayoutButtons();
            ImeHelper.SetIme(this);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void BasePopupForm_Resize(object sender, EventArgs e)
        {
            this.LayoutButtons();
        }

        private void LayoutButtons()
        {
            // Pins both buttons to the right edge. For a 462-pixel-wide window, close goes to
            // x=432 and minimize to x=402. Resize calls this again, so collapsing to 28 px wide
            // puts close at x=-2 and minimize at x=-32, off the window.
            this.panel1.Width = this.Width;
            this.btnClose.Location = new System.Drawing.Point(this.Width - 30, 14);
            this.btnMin.Location = new System.Drawing.Point(this.Width - 60, 14);
        }

        private void boxHide_Click(object sender, EventArgs e)
        {
        }

        void boxMin_Click(object sender, EventArgs e)
        {
            if (IsMin) return;
            IsMin = true;

            // State is saved before anything changes, because RecoverLayout copies these values
            // back unchanged.
            LastLocation = this.Location;
            LastWinSize = new Point(this.Width, this.Height);

            LastMainLocation = FrmMain.Instance.Location;
            LastMainWinSize = new Point(FrmMain.Instance.Width, FrmMain.Instance.Height);

            LastBackColor = this.BackColor;
            LastAlpha = this.Opacity;

            // Half transparent and topmost so the small square stays above other windows; X moves
            // to 30 px from the primary screen's right edge and Y is kept.
            this.Opacity = 0.5;
            this.TopMost = true;
            this.Location = new Point(Screen.PrimaryScreen.Bounds.Width - 30, this.Location.Y);

            FrmMain.Instance.Visible = false;
            this.Height = 28;
            this.Width = 28;
            this.Invalidate();

            // The Process object is kept so RecoverLayout can kill it. The executable is started
            // by bare file name.
            lock (ProcessSync)
            {
                Process process = new Process();
                process.StartInfo.FileName = "SubStudioDamon.exe";
                process.Start();
                PendingProcess.Add(process);
            }
        }

        /// <summary>
        /// Records the calling thread, not a thread of the worker; if the worker is still busy at
        /// closing, CloseWorker aborts this recorded thread unless it is the closing thread itself,
        /// in which case it requests cancellation where the worker supports it.
        /// </summary>
        protected void BindWorker(BackgroundWorker worker)
        {
            bindingWorker = worker;
            workThread = Thread.CurrentThread;
        }

        /// <summary>
        /// Acts only when a worker is bound, still busy and a thread was recorded. Afterwards the
        /// references are cleared and the worker is disposed, so a second call does nothing.
        /// </summary>
        private void CloseWorker()
        {
            if (WillBeMinimized) return;
            if (bindingWorker != null && bindingWorker.IsBusy && workThread != null)
            {
                if (workThread != Thread.CurrentThread)
                    workThread.Abort();
                else if (bindingWorker.WorkerSupportsCancellation)
                    bindingWorker.CancelAsync();
                workThread = null;
                bindingWorker.Dispose();
                bindingWorker = null;
            }
        }

        private void BasePopupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The worker is stopped first; RecoverLayout then makes the main form visible again
            // when a collapsed popup is closed.
            CloseWorker();
            RecoverLayout();
        }

        private void btnLogo_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            RecoverLayout();
        }

        private void RecoverLayout()
        {
            if (!IsMin) return;
            // Any exception from Kill is swallowed, so a process that already exited does not stop
            // the rest from being killed and the list from being cleared.
            lock (ProcessSync)
            {
                foreach (Process process in PendingProcess)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch
                    {
                    }
                }
                PendingProcess.Clear();
            }
            IsMin = false;
            FrmMain.Instance.Visible = true;
            // Restoring the size raises Resize, which moves the buttons back to the right edge of
            // the full-width title strip.
            this.Location = LastLocation;
            this.Width = LastWinSize.X;
            this.Height = LastWinSize.Y;
            FrmMain.Instance.Visible = true;
            this.BackColor = LastBackColor;
            this.Opacity = LastAlpha;
            this.TopMost = false;
            this.Invalidate();
        }

        private void BasePopupForm_Activated(object sender, EventArgs e)
        {
            RecoverLayout();
        }
        #region 窗口边框
        private void BasePopupForm_Paint(object sender, PaintEventArgs e)
        {
            using (Brush b = new SolidBrush(Setting.SubEditorDeepBgColor))
            {
                using (Pen p = new Pen(b, 2))
                {
                    // The 2-pixel pen is centred on the rectangle's edges, so about half of its
                    // width falls outside the window.
                    e.Graphics.DrawRectangle(p, new Rectangle(0, 0, Width, Height));
                }
            }
        }
        #endregion


    }
}
