/*
 * Base class for popup windows that paints a vertical-gradient title strip and a 2-pixel border,
 * sets tooltips on the close, maximize and minimize buttons, and can collapse itself. Collapsing
 * (boxMin_Click) saves this form's bounds, back color and opacity, hides FrmMain.Instance, and
 * shrinks to a half-transparent topmost 28x28 square near the right edge of the primary screen. It
 * also starts an external process that is tracked in PendingProcess under ProcessSync.
 * RecoverLayout undoes the collapse on activation, on a logo double-click or on closing, killing
 * the tracked processes first. On closing, a BackgroundWorker registered through BindWorker is
 * stopped unless WillBeMinimized is true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ControlExs;
using System.Drawing;
using System.Drawing.Drawing2D;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Weldania.Video.Subtitles.WinFormUI;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class BaseSizeablePopupForm : FormEx
    {
        protected BackgroundWorker bindingWorker;

        #region Info

        /// <summary>
        /// Saved by boxMin_Click and read back by RecoverLayout; the size fields keep width in X
        /// and height in Y.
        /// </summary>
        private Point LastLocation;
        private Point LastWinSize;
        private Point LastMainLocation;
        private Point LastMainWinSize;
        private Color LastBackColor;
        private double LastAlpha;
        /// <summary>
        /// Guards both directions: a second collapse is ignored, and RecoverLayout does nothing
        /// unless the form is collapsed.
        /// </summary>
        private bool IsMin;
        private ToolTip toolTip;
        /// <summary>
        /// Both adding a started process and the kill-and-clear pass take this lock, so the list is
        /// never changed by the two at once.
        /// </summary>
        private object ProcessSync = new object();
        private List<Process> PendingProcess = new List<Process>();
        #endregion
        /// <summary>
        /// 右下背景色
        /// </summary>
        public Color ContentBgColor = Color.FromArgb(243, 243, 243);
        /// <summary>
        /// 左边背景色
        /// </summary>
        public Color LeftGridBgColor = Color.FromArgb(55, 68, 63);
        /// <summary>
        /// 上方背景色
        /// </summary>
        public Color TopGridBgColor = Color.FromArgb(255,255, 255);
        /// <summary>
        /// 右下背景左坐标补偿
        /// </summary>
        public int ContentPanddingLeft = 0;
        /// <summary>
        /// 右下背景上坐标补偿
        /// </summary>
        public int ContentPanddingTop = 0;
        /// <summary>
        /// 标题高度
        /// </summary>
        public int TitleHeight = 40;
        /// <summary>
        /// 边条颜色1
        /// </summary>
        public Color TitleBgColor1 = Color.FromArgb(31, 41, 52);
        /// <summary>
        /// 边条颜色2
        /// </summary>
        public Color TitleBgColor2 = Color.FromArgb(31, 41, 52);
        /// <summary>
        /// 线程句柄
        /// </summary>
        protected Thread workThread = null;
        /// <summary>
        /// While true, CloseWorker leaves the bound worker running when the form closes;
        /// RecoverNormal sets it back to false.
        /// </summary>
        protected bool WillBeMinimized = false;
        private IContainer components = null;
        public BaseSizeablePopupForm()
        {
            InitializeComponent();
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Opacity = 1d;
            // The initial topmost state comes from the shared setting, not from the designer.
            TopMost = Setting.TopMost;
        }
        public void RecoverNormal()
        {
            WillBeMinimized = false;
        }
        /// <summary>
        /// 关闭，最大化，最小化按钮
        /// </summary>
        protected override void InitSystemButton()
        {
            _systemButtonManager = new SystemButtonManager(this, SR.CloseSR, SR.MaximizeSR, SR.MinimizeSR);
        }

        protected override void UpdateRestore()
        {
            SystemButtonManager.SystemButtonArray[(int)SystemButtonType.Max].ToolTip = SR.RestoreSR;
        }

        protected override void UpdateMax()
        {
            SystemButtonManager.SystemButtonArray[(int)SystemButtonType.Max].ToolTip = SR.MaximizeSR;
        }
        public DialogResult PopUp()
        {
            DialogResult result = ShowDialog();
            return result;
        }

        /// <summary>
        /// hide cmd buttons
        /// </summary>
        public void HideCmdButtons()
        {
            MinimizeBox = false;
            MaximizeBox = false;
        }

        public void HideMinButtons()
        {
            MinimizeBox = false;
        }

        private void BasePopupForm_Load(object sender, EventArgs e)
        {
            ImeHelper.SetIme(this);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void boxHide_Click(object sender, EventArgs e)
        {

        }

        private void boxMin_Click(object sender, EventArgs e)
        {
            // Returning early keeps the first saved layout from being overwritten by the collapsed
            // 28x28 values.
            if (IsMin)
                return;
            IsMin = true;
            LastLocation = this.Location;
            LastWinSize = new Point(Width, Height);
            LastMainLocation = FrmMain.Instance.Location;
            LastMainWinSize = new Point(FrmMain.Instance.Width, FrmMain.Instance.Height);
            LastBackColor = BackColor;
            LastAlpha = this.Opacity;
            Opacity = 0.5;
            TopMost = true;

            // Only X moves, keeping the current Y; on a 1920-pixel-wide primary screen X becomes
            // 1890, so the 28-pixel square ends 2 pixels short of the right edge.
            Location = new Point(Screen.PrimaryScreen.Bounds.Width - 30, Location.Y);
            FrmMain.Instance.Visible = false;
            Height = 28;
            Width = 28;

            Invalidate();
            // Each collapse adds one started process, and RecoverLayout kills all of them
            // together.
            lock (ProcessSync)
            {
                Process hidePro = new Process();
                hidePro.StartInfo.FileName = "SubStudioDamon.exe";
                hidePro.Start();
                PendingProcess.Add(hidePro);
            }

        }

        protected void BindWorker(BackgroundWorker worker)
        {
            bindingWorker = worker;
            // Records the thread that calls BindWorker, which CloseWorker later compares with the
            // thread doing the closing.
            workThread = System.Threading.Thread.CurrentThread;
        }

        private void CloseWorker()
        {
            if (WillBeMinimized)
                return;
            // Runs only while the worker is busy and a thread was recorded. If the recorded thread
            // differs from the current one, that thread is aborted. Otherwise cancellation is
            // requested, and only when the worker supports it. The fields are then cleared, so a
            // second call does nothing.
            if (bindingWorker != null && bindingWorker.IsBusy && workThread != null)
            {
                if (workThread != System.Threading.Thread.CurrentThread)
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
            CloseWorker();
            // Restoring here makes FrmMain.Instance visible again even when the form is closed
            // while collapsed.
            RecoverLayout();
        }

        private void btnLogo_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            RecoverLayout();
        }

        private void RecoverLayout()
        {
            if (!IsMin)
                return;
            lock (ProcessSync)
            {
                // Failures from Kill are swallowed, so one process that cannot be killed does not
                // stop the others, and the list is still cleared.
                foreach (Process pro in PendingProcess)
                {
                    try
                    {
                        pro.Kill();
                    }
                    catch
                    {
                    }
                }
                PendingProcess.Clear();
            }

            IsMin = false;
            FrmMain.Instance.Visible = true;
            // Restores the saved position, size, color and opacity; TopMost is set to false rather
            // than back to the pre-collapse value.
            this.Location = LastLocation;
            this.Width = LastWinSize.X;
            this.Height = LastWinSize.Y;
            FrmMain.Instance.Visible = true;
            BackColor = LastBackColor;
            Opacity = LastAlpha;
            TopMost = false;
            Invalidate();
        }

        private void BasePopupForm_Activated(object sender, EventArgs e)
        {
            // Activation, such as clicking the collapsed square, brings the full layout back.
            RecoverLayout();
        }
        /// <summary>
        /// 边框绘制
        ///
        /// </summary>
        /// <param name="e"></param>
        private void BasePopupForm_Paint(object sender, PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(Setting.SubEditorDeepBgColor))
            {
                using (Pen pen = new Pen(brush, 2f))
                {
                    // Draws a 2-pixel frame in the editor's deep background color over the form's
                    // full width and height.
                    e.Graphics.DrawRectangle(pen, new Rectangle(0, 0,
                        Width, Height));
                }
            }
        }


        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The title strip is filled before the base painting runs.
            DrawFormClientBg(e.Graphics);
            base.OnPaint(e);
        }

        protected virtual void DrawFormClientBg(Graphics g)
        {
            Form f = this;
           
            // The strip is 2 pixels wider than the form so its right edge is fully covered. The
            // gradient runs vertically from TitleBgColor1 at y=0 to TitleBgColor2 at TitleHeight;
            // with the default equal colors the result is a solid 40-pixel band.
            RectangleF topRect = new RectangleF(0, 0, f.Width + 2, TitleHeight);
            LinearGradientBrush br = new LinearGradientBrush(new Point(0, 0),
                new Point(0, TitleHeight), TitleBgColor1, TitleBgColor2);
            g.FillRectangle(br,topRect);         


        }
        #region 清理all unmanage source
        /// <summary>
        /// Releases the unmanaged resources used by the Form and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The container owns the tooltip created in InitializeComponent, so disposing it
            // releases the tooltip too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseSizeablePopupForm));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // BaseSizeablePopupForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
            this.CanResize = false;
            this.ClientSize = new System.Drawing.Size(462, 192);
            this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.ForeColor = System.Drawing.Color.FromArgb(106, 106, 106);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "BaseSizeablePopupForm";
            this.Radius = 1;
            this.ShowInTaskbar = false;
            this.Text = "BaseSubForm";
            this.Activated += new System.EventHandler(this.BasePopupForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BasePopupForm_FormClosing);
            this.Load += new System.EventHandler(this.BasePopupForm_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BasePopupForm_Paint);
            this.ResumeLayout(false);
        }
    }
}
