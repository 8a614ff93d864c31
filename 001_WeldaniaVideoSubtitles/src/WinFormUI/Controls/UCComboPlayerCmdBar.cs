/*
 * A command bar for a video player with a progress slider, a volume slider, three transport
 * buttons, a time label, a subtitle drop-down and a hidden label. It holds no playback logic: each
 * user action is forwarded through a settable callback property, and each handler checks that
 * callback for null first, so an unset callback is simply skipped. The host pushes state back
 * through IsPlaying, SetVolume, SetProgress and SetTime. Progress always travels as a fraction
 * from 0 to 1, mapped onto the trace slider's integer range of 0 to 1000000.
 */
using Weldania.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    public partial class UCComboPlayerCmdBar : UserControl
    {
        /// <summary>
        /// The slider handlers are attached only after InitializeComponent, so the designer's
        /// initial volume of 80 reaches no handler here. Selecting index 0 raises
        /// SelectedIndexChanged, but no caller can have set OnAutoSubCheckedChanged yet, so nothing
        /// is forwarded.
        /// </summary>
        public UCComboPlayerCmdBar()
        {
            InitializeComponent();
            this.volumeSlider.ValueChanged += new EventHandler(volumeSlider_ValueChanged);
            this.trace.ValueChanged += new EventHandler(trace_ValueChanged);
          
            this.cmbAutoSub.SelectedIndex = 0;
        }

        #region 事件

        /// <summary>
        /// 音量改变
        /// </summary>
        public TAction<int> OnVolumeChanged { get; set; }
        /// <summary>
        /// 进度改变
        /// </summary>
        public TAction<double> OnProgressChanged { get; set; }

        /// <summary>
        /// Called when lbBarrages is clicked; that label starts hidden and is shown only by the
        /// Load handler below.
        /// </summary>
        public TAction OnBarrageButtonClick { get; set; }

        /// <summary>
        /// 播放/暂停
        /// </summary>
        public TAction OnPlayToggle { get; set; }

        /// <summary>
        /// 上一句
        /// </summary>
        public TAction OnPrev { get; set; }

        /// <summary>
        /// 下一句
        /// </summary>
        public TAction OnNext { get; set; }

        /// <summary>
        /// 智能字幕改变
        /// </summary>
        public TAction OnAutoSubCheckedChanged { get; set; }

        #endregion

        #region 属性

        /// <summary>
        /// Backing field for IsPlaying; the setter returns early when the value is unchanged, so
        /// the icon is swapped only on a real change.
        /// </summary>
        bool _isPlaying = false;
        /// <summary>
        /// 播放状态
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (_isPlaying == value) return;

                _isPlaying = value;
                // Shows the pause icon while playing and the play icon otherwise.
                if (_isPlaying)
                {
                    this.btnPlayToggle.BackgroundImage = Properties.Resources.icon_pause48;
                }
                else
                {
                    this.btnPlayToggle.BackgroundImage = Properties.Resources.icon_play48;
                }
            }
        }

        /// <summary>
        /// Maps the drop-down index to a language code: 0 gives null, 1 gives "CN", and any other
        /// index, including 2 or an unselected -1, gives "EN".
        /// </summary>
        public string LangTo
        {
            get
            {
                if (cmbAutoSub.SelectedIndex == 0)
                    return null;
                else if (cmbAutoSub.SelectedIndex == 1)
                    return "CN";
                else
                    return "EN";
            }
        }

        /// <summary>
        /// True for index 1 or 2, false for 0 or -1.
        /// </summary>
        public bool IsAutoSubEnable
        {
            get { return this.cmbAutoSub.SelectedIndex > 0; }
        }

        /// <summary>
        /// 重置智能字幕列表
        /// </summary>
        public void ResetAutoSubList()
        {
            // When the index actually changes, SelectedIndexChanged fires, so
            // OnAutoSubCheckedChanged is raised by this call too.
            this.cmbAutoSub.SelectedIndex = 0;
        }

        #endregion

        #region 滑块改变事件

        /// <summary>
        /// 播放进度改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void trace_ValueChanged(object sender, EventArgs e)
        {
            // fireTraceValueChangedEvent is false only while SetProgress runs, so only changes
            // from other sources reach OnProgressChanged.
            if (OnProgressChanged != null && fireTraceValueChangedEvent)
            {
                // The double cast avoids integer division: a Value of 250000 over a Maximum of
                // 1000000 gives 0.25, where integer division would give 0 for anything short of
                // the end.
                OnProgressChanged((double)this.trace.Value / this.trace.Maximum);
            }
        }
        /// <summary>
        /// 音量改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void volumeSlider_ValueChanged(object sender, EventArgs e)
        {
            if (OnVolumeChanged != null)
            { OnVolumeChanged(this.volumeSlider.Value); }
        }


        #endregion

        #region 接口方法

        /// <summary>
        /// 获取播放进度
        /// </summary>
        /// <returns></returns>
        public double GetProgress()
        {
            // Same fraction as trace_ValueChanged, read without raising any callback.
            return (double)this.trace.Value / this.trace.Maximum;
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="val"></param>
        public void SetVolume(int val)
        {
            this.volumeSlider.Value = val;
        }

        /// <summary>
        /// 设置播放进度
        /// </summary>
        /// <param name="val"></param>
        public void SetProgress(double val)
        {
            // Clearing the flag keeps position updates pushed by the host from echoing back as
            // OnProgressChanged; for example 0.25 sets Value to 250000, and the int cast truncates
            // any remainder.
            fireTraceValueChangedEvent = false;
            this.trace.Value = (int)(this.trace.Maximum * val);
            fireTraceValueChangedEvent = true;
        }

        /// <summary>
        /// True at all times except between the two assignments in SetProgress.
        /// </summary>
        bool fireTraceValueChangedEvent = true;

        /// <summary>
        /// 设置播放时间
        /// </summary>
        /// <param name="current"></param>
        /// <param name="total"></param>
        public void SetTime(double current, double total)
        {
            // Both values go through the same formatter and are joined as "current / total".
            this.lbTime.Text = CommonHelper.FormatTimeToSeconds(current) + " / " + CommonHelper.FormatTimeToSeconds(total);
        }

        #endregion

        /// <summary>
        /// The same test as IsAutoSubEnable.
        /// </summary>
        public bool IsAutoSubChecked
        {
            get { return cmbAutoSub.SelectedIndex > 0; }
        }

        #region 窗体事件

        /// <summary>
        /// Re-centers the three transport buttons horizontally on every resize, around a fixed
        /// vertical center of 35.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (this.Width > 0)
            {
                int center_y = 35;
                int center_x = this.Width / 2;
                // For a width of 972, center_x is 486, so the 48-pixel toggle lands at (462, 11),
                // btnPrev at (384, 19) and btnNext at (556, 19), each 70 pixels clear of the
                // center.
                this.btnPlayToggle.Location = new Point(center_x - this.btnPlayToggle.Width / 2, center_y - this.btnPlayToggle.Height / 2);
                this.btnPrev.Location = new Point(center_x - 70 - this.btnPrev.Width , center_y - this.btnPrev.Height / 2);
                this.btnNext.Location = new Point(center_x + 70, center_y - this.btnNext.Height / 2);
            }
        }

        #endregion

        private void volumeSlider_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This handler and the two below it only forward the click to their callback when one is
        /// set.
        /// </summary>
        private void btnPlayToggle_Click(object sender, EventArgs e)
        {
            if (this.OnPlayToggle != null)
            {
                this.OnPlayToggle();
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            if (this.OnNext != null)
            {
                this.OnNext();
            }
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            if (this.OnPrev != null)
            {
                this.OnPrev();
            }
        }

        /// <summary>
        /// Fires on every index change, including those made in code by the constructor and
        /// ResetAutoSubList.
        /// </summary>
        private void cmbAutoSub_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.OnAutoSubCheckedChanged?.Invoke();
        }

        private void lbBarrages_Click(object sender, EventArgs e)
        {
            this.OnBarrageButtonClick?.Invoke();
        }

        private void UCComboPlayerCmdBar_Load(object sender, EventArgs e)
        {
            // The label is never hidden again here, so once shown it stays visible.
            if (Setting.IsLabVision) this.lbBarrages.Visible = true;
        }
    }
}
