/*
 * Draws a moving sound waveform centred on the player's current time, with one UCSubtitleBand over
 * it for each subtitle in that time window, and lets the user add, resize, merge and delete
 * subtitles there. UpdateDisplay runs when the video changes or the control is resized. It takes
 * the samples around the playhead (100 per second), recomputes SampleWidth and then matches the
 * bands to the subtitles through UpdateSubtitles, which keeps CurrentSet as the set of subtitles
 * now on screen. A new subtitle is held in _tmp, with its allowed range in insertLimit. A
 * left-drag while paused grows it through global mouse callbacks, or during playback a first space
 * press starts it and a second one ends it. FlushTmpSubtitle then adds it to Player.Subtitles and
 * saves. TimeToLocation and LocationToTime convert between pixels and seconds and need SampleWidth
 * to have been set from the current Width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Weldania.Image;
using Weldania.Utils;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Weldania.Controls;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Cursors = System.Windows.Forms.Cursors;

namespace Weldania.Video.Subtitles.WinFormUI
{
	public partial class UCSoundDisplay : Weldania.Controls.WinStage
    {
        /// <summary>
        /// Source of the current time, the samples and the subtitle list; MouseEditable and
        /// SpaceEditable both report false while it is null.
        /// </summary>
        private UCWorkspace _player;

        /// <summary>
        /// 获取鼠标操作可行性
        /// </summary>
        public bool MouseEditable
        {
            get 
            {
                if(_player != null)
                {
                    // Mouse and space editing never work at the same time: the mouse only while
                    // paused, the space key (SpaceEditable) only while playing.
                    return _player.Paused;
                }
                return false;
            }
        }

        /// <summary>
        /// 获取按空格添加操作可行性
        /// </summary>
        public bool SpaceEditable
        {
            get 
            {
                if (_player != null)
                {
                    return !_player.Paused;
                }
                return false; 
            }
        }

        /// <summary>
        /// When false, mouse move and mouse down do nothing here, so no subtitle can be added by
        /// dragging.
        /// </summary>
        public bool CanAddByDrag { get; set; }

        /// <summary>
        /// 绑定的播放控件
        /// </summary>
        public UCWorkspace Player
        {
            get { return _player; }
            set 
            {
                _player = value;
                if (_player != null)
                {
                    // The subscription makes a video change redraw the waveform and the bands
                    // through UpdateDisplay.
                    _player.OnVideoChanged += Player_OnVideoChanged;
                }
            }
        }

        /// <summary>
        /// 字幕框顶部边距
        /// </summary>
        public int PaddingTopOfSubtitleUI = 2;

        /// <summary>
        /// 每个采样对应的以像素计的宽度
        /// </summary>
        public float SampleWidth = 0.01f;

        /// <summary>
        /// 当前中心采样点位置
        /// </summary>
        public float PaddingVal = 0;

        /// <summary>
        /// 当前显示的时间段中的字幕
        /// </summary>
        SubtitleSet CurrentSet= new SubtitleSet();

        /// <summary>
        /// 顶部边距
        /// </summary>
        private int PaddingTop = 20;

        /// <summary>
        /// 按空格过滤器
        /// </summary>
        bool _isSpaceDownAccessable = true;

        public UCSoundDisplay()
        {
            InitializeComponent();

            // Double buffering lets OnPaint repaint the whole surface without flicker.
            DoubleBuffered = true;
        }

        /// <summary>
        /// 获取基于每秒的宽度像素数
        /// </summary>
        public float PixelsPerSecond
        {
            // Samples come 100 per second, so pixels per second is 100 times the width of one
            // sample; a SampleWidth of 0.8 gives 80.
            get { return 100 * SampleWidth;}
        }

        public double Current
        {
            get { return Player.Current; }
        }

        private void Player_OnVideoChanged(BaseWorkspace sender, EventArgs e)
        {
            UpdateDisplay();
        }

        public void UpdateDisplay()
        {
            // Without samples there is nothing to draw and no sample width to place bands against,
            // so the whole update is skipped.
            if(Player == null || Player.Samples==null)return;

            // A subtitle being tapped in is kept, or the first one of a timeline could never be added.
            if((Player.Subtitles==null || Player.Subtitles.Count==0) && _tmp == null)
            {
                base.Clear();
                Clear();
            }

            this.Update(Player.Current,Player.Samples);
        }

        /// <summary>
        /// 更新采样类的数据信息到显示框里
        /// </summary>
        /// <param name="currentTime"></param>
        /// <param name="soundSamples"></param>
        protected void Update(double currentTime, List<byte> soundSamples)
        {
            this.currentTime = currentTime;

            if (soundSamples == null) return;
            // A control this small can hold neither a waveform nor bands; SampleList and
            // SampleWidth then keep their previous values.
            if (Width < 10 || Height<30) return;
            if (AccountSession.Instance.Video == null) return;

            int W = Width;		//显示框的宽度

            // 加载当前时间点左右一定时间（Setting.SoundWindowWidthBySeconds）的声音采样数据
            int tm = (int)(currentTime * 100);

            // With a 10 s window and currentTime 12.345: tm = 1234, sp = 500, start = 735, end =
            // 1734, which is exactly 1000 samples, with tm at position 499.
            int sp = Setting.SoundWindowWidthBySeconds * 100 / 2;

            int start = tm - sp + 1;
            int end = tm + sp;

            List<int> list;
            list = new List<int>();
            if (soundSamples != null)
            {
                for (int i = start; i <= end; i++)
                {
                    if (i >= 0 && i < soundSamples.Count)
                    {
                        list.Add(soundSamples[i]);
                    }
                    else
                    {
                        // Positions before 0 s or past the last sample are filled with zeros, so
                        // the list always holds window×100 entries and the playhead stays in the
                        // middle.
                        list.Add(0);//空的部分也要存进去
                    }
                 }
            }

            SampleList = list;

            // The window is stretched to fill the control; 800 px over 1000 samples gives 0.8 px
            // per sample, so x below comes out 0.
            SampleWidth = 1f * W / list.Count;

            double x = 0.5 * (W - SampleWidth * list.Count);//起始采样点的绘制始位置

            // Bands are placed with TimeToLocation and PixelsPerSecond, which read the SampleWidth
            // just set, so that assignment has to come first.
            UpdateSubtitles(Player.Current, start / 100d, end / 100d, x, 1f * 100 * SampleWidth);

            // Invalidate schedules OnPaint, which draws from SampleList.
            Invalidate();
        }

        /// <summary>
        /// 清除所有UI
        /// </summary>
        private void RemoveAllSubtitleUI()
        {
            SuspendLayout();
            // Children are removed from the front until one is left, so the last child control
            // stays.
            while (Controls.Count > 1)
            {
                Controls.RemoveAt(0);
            }
            ResumeLayout();
        }

        /// <summary>
        /// 将所有时间段内的字幕进行处理，新增，删除，位置调整都在这个处理
        /// </summary>
        /// <param name="current"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="x0"></param>
        /// <param name="widthPerSecond"></param>
        private void UpdateSubtitles(double current,double start, double end, double x0,double widthPerSecond)
        {
            // With no subtitle list there are no bands at all.
            if(Player.Subtitles == null)
            {
                RemoveAllSubtitleUI();
                return;
            }

            SubtitleSet set1 = Player.Subtitles.Find(start, end);
            if (CurrentSet == null)
            {
                // When CurrentSet is null the visible set is taken as it is, without creating
                // bands; the next update builds them, because each of those subtitles still has no
                // UI.
                CurrentSet = set1;
            }
            else
            {
                // The subtitle FindCurrent returns for the playhead becomes ActiveSubtitle, and
                // its band is the only one drawn selected.
                SubtitleInfo cur = set1.FindCurrent(current);
                ActiveSubtitle = cur;
                // Bands of subtitles that have scrolled out of the window are removed and their UI
                // set to null, so a new band is built if they come back.
                for (int i = 0; i < CurrentSet.Count; i++)
                {
                    SubtitleInfo item = CurrentSet[i];
                    if(!set1.Contains(item))
                    {
                        if (item.UI != null && Contains(item.UI))
                        {
                            Remove(item.UI);
                            item.UI = null;
                        }
                    }
                }

                for (int i = 0; i < set1.Count; i++)
                {
                    SubtitleInfo item = set1[i];
                    bool isNew = false;
                    UCSubtitleBand ui = null;
                    if (item.UI == null)
                    {
                        CreateUI(item);
                        isNew = true;
                    }
                    else
                    {
                        // A subtitle can still hold a band that was removed earlier, for example
                        // by a merge, so the band is also checked against the children before it
                        // is added again.
                        if(!Contains(item.UI))
                            isNew = true;
                    }
                    ui = item.UI;
                    ui.Selected = item == cur;
                    ui.X = TimeToLocation(item.Start);
                    // Bands are at least 10 px wide so very short subtitles stay visible; 0.05 s
                    // at 80 px/s would be only 4 px.
                    ui.Width = Math.Max(10,(int)((item.End - item.Start) * PixelsPerSecond));
                    // While the playhead is inside a subtitle, each update also marks it as
                    // clicked in the subtitle list.
                    if(ui.Selected)
                    {
                        if(Player.Subtitles!=null)
                        {
                            Player.Subtitles.ClickOneSubtitle(item);
                        }
                    }

                    if (isNew) Add(ui);
                }

                // CurrentSet now matches what is on screen; FindInnerLimit, FindLimit and the
                // delete and merge handlers all read it.
                CurrentSet = set1;
            }

            // The temporary subtitle is not in Player.Subtitles, so it is placed separately to
            // move along with the waveform.
            if (_tmp != null) UpdateSubtitleDisplay(_tmp);
        }

        /// <summary>
        /// 给字幕对应创建UI，其参数都需要一一设定进去
        /// </summary>
        /// <param name="item"></param>
        private void CreateUI(SubtitleInfo item)
        {
            item.UI = new UCSubtitleBand();
            // The band fills the height below PaddingTop, less 2 px.
            item.UI.Height = Height - PaddingTop - 2;
            item.UI.Y = PaddingTop;
            item.UI.Subtitle = item;
            item.UI.OnSubtitleDelete = OnSubtitleDelete;
            item.UI.OnSubtitleClick = OnSubtitleClick;
            item.UI.OnSubtitleLeftMerge = OnSubtitleLeftMerge;
            item.UI.OnSubtitleRightMerge = OnSubtitleRightMerge;
            item.UI.SoundBox = this;
            // Unsubscribing first keeps a single handler per subtitle when its band is rebuilt
            // after scrolling back into view.
            item.OnChanged -= item_OnChanged;
            item.OnChanged += item_OnChanged;
        }

        //当有值发生变化时，进行UI更新
        void item_OnChanged(SubtitleInfo sender, EventArgs e)
        {
            // While the band reports Dragging, its position is not reset here from the subtitle's
            // times.
            if(sender.UI!=null && !sender.UI.Dragging)
            {
                UpdateSubtitleDisplay(sender);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!MouseEditable) return;
            if (!CanAddByDrag) return;

            // IBeam marks points where a new subtitle can start, as decided by CanInsert.
            if(CanInsert(e.Location.X))
            {
                Cursor = Cursors.IBeam;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// True from a left press that starts a new subtitle until the global mouse-up.
        /// </summary>
        public bool Dragging { get { return _dragging; } }

		/// <summary>
		/// 当鼠标按下时
		/// </summary>
		/// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            if (!MouseEditable) return;
            if (!CanAddByDrag) return;
            if (!CanInsert(e.Location.X)) return;
            if (AccountSession.Instance.Video == null) return;

            // The time under the pointer must lie in an editable part of the video; otherwise a
            // message is shown and nothing starts.
            if(!AccountSession.Instance.Video.IsTimeEditable(LocationToTime(e.Location.X)))
            {
                FrmMessageBox.Show(SR.AddSubFailed2SR, false);
                return;
            }

            // Global callbacks keep the drag going when the pointer leaves the control;
            // OnGlobalMouseUp removes them again.
            GlobalMouseHandler.SetOnMouseUpCallback(OnGlobalMouseUp);
            GlobalMouseHandler.SetOnMouseMoveCallback(OnGlobalMouseMove);

            _dragging = true;
            // Kept in screen coordinates, so later moves are measured as deltas from it.
            _lastPos = PointToScreen(e.Location);
            _tmpX = e.X;
            AddTmpSubtitle(e.Location.X);
        }

        internal void AddTmpSubtitle(int locationX,double presetSeconds = 0)
        {
            // presetSeconds moves the start point left by that many seconds of pixels; for a space
            // press that is Width/2 minus 0.2 s × 80 px/s = 16 px, so the subtitle begins 0.2 s
            // before the playhead.
            insertLimit = FindInsertLimit(locationX - (int)(100 * SampleWidth * presetSeconds));
            // If there is no gap at that point (inside or within 0.1 s of another subtitle, or
            // outside any editable segment), no temporary subtitle is made.
            if (insertLimit == null)return;

            _tmp = new SubtitleInfo();

            // LeftTime here is the time under the pointer, put in by FindInsertLimit, not the left
            // edge of the gap.
            _tmp.Start = insertLimit.LeftTime;
            _tmp.End = _tmp.Start + 0.1;//设置最小间距

            // The band is created and added at once so it can be seen growing.
            UpdateSubtitleDisplay(_tmp);
        }

        internal void PressSpaceDown()
        {
            if (!SpaceEditable)return;
            // Only the first key-down counts until PressSpaceUp resets the flag, so a held key
            // cannot start and end a subtitle in one go.
            if(!_isSpaceDownAccessable)return;
            _isSpaceDownAccessable = false;

            // The flag is cleared before this check, so a press at a non-editable time still waits
            // for the key-up, which shows the message.
            if (!AccountSession.Instance.Video.IsTimeEditable(Player.Current))
            {
                return;
            } 

            if (_tmp == null)
            {
                _dragging = false;
                // The first press starts the subtitle 0.2 s before the playhead, and _dragging is
                // cleared so that UpdateTmpSubtitle extends it during playback.
                AddTmpSubtitle(Width / 2, 0.2);
            }
            //当鼠标抬起的时候处理
            else if (!_dragging && insertLimit!=null && _tmp!=null)
            {
                // A second press, after any mouse drag is over, ends the subtitle at the current
                // time (clamped into insertLimit) and adds it without making it active.
                UpdateSubtitleEndTime(_tmp, Player.Current, insertLimit);
                FlushTmpSubtitle(false);
            }
        }

        internal void PressSpaceUp()
        {
            _isSpaceDownAccessable = true;

            if (!AccountSession.Instance.Video.IsTimeEditable(Player.Current))
            {
                FrmMessageBox.Show(SR.AddSubFailed2SR, false);
                return;
            } 
        }

        internal void UpdateTmpSubtitle(double time)
        {
            // A mouse drag sizes the subtitle itself; this only follows playback for a subtitle
            // started with the space key.
            if (_dragging || _tmp == null) return;
            bool finish = false;
            // Reaching the right edge of the gap adds the subtitle to the list as it stands.
            if (time >= insertLimit.RightTime)
            {
                time = insertLimit.RightTime;
                finish = true;
            }
            else if (time <= insertLimit.LeftTime - 1)
            {
                // Playback more than 1 s before the gap's start, as after a seek backwards, also
                // adds it to the list.
                finish = true;
            }
            else if (time > _tmp.Start)
            {
                // Otherwise the end follows playback, but only past the start.
                _tmp.End = time;
            }

            if (finish) FlushTmpSubtitle(false);
        }

		/// <summary>
		/// 响应鼠标添加字幕的松开事件
		/// </summary>
		/// <param name="cur"></param>
        private void OnGlobalMouseUp(System.Drawing.Point cur)
        {
            // Both callbacks are removed first, so no later move resizes the subtitle once it is
            // in the list.
            GlobalMouseHandler.ClearMouseMoveCallback();
            GlobalMouseHandler.ClearMouseUpCallback();
            _dragging = false;
            // With the default argument the subtitle added by mouse becomes the active one.
            FlushTmpSubtitle();

            Invalidate();
        }

        private SubtitleInfo FlushTmpSubtitle(bool activeTmpSubtitle = true)
        {
            SubtitleInfo ret = _tmp;

            if(_tmp != null)
            {
                // _tmp is cleared before the list changes, so UpdateSubtitles stops treating the
                // subtitle as pending.
                _tmp = null;
                Player.Subtitles.Add(ret);
                Player.Subtitles.UpdateNum();

                if (activeTmpSubtitle) AccountSession.Instance.Active(ret);
                AccountSession.Instance.Save(false);
            }

            // Resetting ActiveTime hides the time label drawn in OnPaint; this happens even when
            // nothing was pending.
            AccountSession.Instance.ActiveTime = double.MinValue;

            return ret;
        }

        private void OnGlobalMouseMove(System.Drawing.Point cur)
        {
            if(!MouseEditable)return;

            if (_dragging && _tmp != null && insertLimit != null)
            {
                // Only horizontal movement counts; UpdateSubtitleWidth turns the pixel delta into
                // seconds.
                double delt = cur.X - _lastPos.X;
                _lastPos = cur;

                UpdateSubtitleWidth(_tmp, delt, insertLimit);
                // Setting ActiveTime makes OnPaint show the end time while dragging.
                AccountSession.Instance.ActiveTime = _tmp.End;
                Invalidate();
            }
        }

        private void UpdateSubtitleDisplay(SubtitleInfo item)
        {
            if (item.UI == null)
            {
                CreateUI(item);
                Add(item.UI);
            }

            UCSubtitleBand ui = item.UI;
            // The minimum here is 2 px, smaller than the 10 px UpdateSubtitles uses.
            ui.Width = (int)Math.Max(2, (item.End - item.Start) * PixelsPerSecond);
            ui.X = TimeToLocation(ui.Subtitle.Start);
        }

        private int TimeToLocation(double time)
        {
            // left is 0 whenever SampleWidth was computed from this Width, because window×100
            // samples × SampleWidth then equals Width.
            double left = 0.5 * (Width - SampleWidth * Setting.SoundWindowWidthBySeconds*100);
            // Width 800, 10 s window, SampleWidth 0.8: the time Current + 2 gives 0 + 2×80 + 400 =
            // 560, and Current itself maps to 400, the centre.
            int x = (int)Math.Round(left + (time - Current) * (SampleWidth * 100)+Setting.SoundWindowWidthBySeconds*100*SampleWidth/2);
            return x;
        }

        private double LocationToTime(double x)
        {
            double left = 0.5 * (Width - SampleWidth * Setting.SoundWindowWidthBySeconds * 100);
            // The reverse of TimeToLocation: x = 560 gives Current + (560 − 0 − 400) / 80 =
            // Current + 2.
            double time = Current + (x - left - Setting.SoundWindowWidthBySeconds * 100*SampleWidth/2) / (SampleWidth * 100);
            return time;
        }

        private void UpdateSubtitleEndTime(SubtitleInfo subtitle, double end, TimeRegion region)
        {
            // The end is first clamped to the gap's right edge, then raised to at least 0.1 s
            // after the start; if the gap is narrower, the 0.1 s minimum wins.
            if (end > region.RightTime) end = region.RightTime;
            if (end < subtitle.Start + 0.1) end = subtitle.Start + 0.1;

            // The width changes by the rounded pixel delta rather than being recomputed; moving
            // the end from 5.0 to 5.5 at 80 px/s adds 40 px. The subtitle must already have a
            // band.
            double deltX = (end - subtitle.End) * region.WidthPerSecond;
            subtitle.End = end;
            subtitle.UI.Width += (int)Math.Round(deltX);
        }

        private void UpdateSubtitleWidth(SubtitleInfo subtitle, double delta, TimeRegion region)
        {
            // A 40 px move to the right at 80 px/s puts the end 0.5 s later.
            double end = subtitle.End + delta / region.WidthPerSecond;
            UpdateSubtitleEndTime(subtitle, end, region);
        }

        private void OnSubtitleDelete(SubtitleInfo sub)
        {
            if (sub != null)
            {
                // Playback is paused before the confirmation is shown, and it stays paused if the
                // user says no.
                Player.Pause();

                if (FrmMessageBox.Show(SR.DeleteOneSubSR + "?", SR.DeleteConfirmSR,
                    MessageBoxButtons.YesNo) != System.Windows.Forms.
                    DialogResult.Yes) return;
                // Events from the list are held back during the removal; CurrentSet and the band
                // are updated by hand below.
                Player.Subtitles.ForbiddenFireEvents = true;
                Player.Subtitles.Remove(sub);
                Player.Subtitles.ForbiddenFireEvents = false;
                Player.Subtitles.UpdateNum();
                CurrentSet.Remove(sub);
                if (Contains(sub.UI))
                {
                    Remove(sub.UI);
                }

                AccountSession.Instance.Save(false);
            }
        }

        private void OnSubtitleLeftMerge(SubtitleInfo sub)
        {
            if (sub != null)
            {
                Player.Pause();

                // The neighbour is looked up before merging so its band can be removed too. The
                // UpdateDisplay below adds a band for whatever remains visible.
                SubtitleInfo pre = Player.Subtitles.GetPreSubtitle(sub);
                if (pre == null) return;
                Player.Subtitles.LeftMerge(sub);
                CurrentSet.Remove(pre);
                CurrentSet.Remove(sub);

                if (Contains(pre.UI))
                {
                    Remove(pre.UI);
                }
                if (Contains(sub.UI))
                {
                    Remove(sub.UI);
                }

                AccountSession.Instance.Save(false);
                UpdateDisplay();
            }
        }

        private void OnSubtitleRightMerge(SubtitleInfo sub)
        {
            if (sub != null)
            {
                Player.Pause();

                // As in the left merge, the next subtitle is looked up first; if there is none,
                // nothing is merged.
                SubtitleInfo next = Player.Subtitles.GetNextSubtitle(sub);
                if (next == null) return;

                Player.Subtitles.RightMerge(sub);
                CurrentSet.Remove(next);
                CurrentSet.Remove(sub);

                if (Contains(next.UI))
                {
                    Remove(next.UI);
                }
                if (Contains(sub.UI))
                {
                    Remove(sub.UI);
                }

                AccountSession.Instance.Save(false);
                // UpdateDisplay builds a band for the merged subtitle if it is still in view.
                UpdateDisplay();
            }
        }

        private void OnSubtitleClick(SubtitleInfo sub)
        {
            if (sub != null)
            {
                // Playback jumps to the start of the clicked subtitle.
                Player.Seek(sub.Start,sub.Start,false);
            }

            if(Player.Subtitles!=null)
            {
                Player.Subtitles.ClickOneSubtitle(sub);
            }
        }

        private TimeRegion FindInsertLimit(int x)
        {
            double cur = Player.Current;
            //左侧偏移的时间，用于计算鼠标指定的真实时间
            double left = 0.0d;


            // Pixels from the window's left edge become seconds; PaddingVal is a pixel offset, 0
            // by default.
            double time = (x - PaddingVal) / (SampleWidth * 100);

            int sp = Setting.SoundWindowWidthBySeconds * 100 / 2;

            // left is the time of the window's first sample, matching start in Update, and right
            // is that of its last. With cur 12.34 and a 10 s window: left 7.35, right 17.34, and x
            // = 400 at 0.8 px per sample gives 5 s, so time = 12.35.
            left = cur - (sp - 1d) / 100.0;
            double right = (double)( cur + sp / 100.0 );
            time += left;

            // Near the start of the video both values are held at 0 s.
            if (left < 0) left = 0;
            if (time < 0) time = 0;

            //找不插入空隙的大概范围
            TimeRegion ret =  FindInnerLimit(time, left, right);
            //设定插入时间点
            if (ret != null) ret.LeftTime = time;
            // The gap's LeftTime has been replaced by the time under the pointer, so a new
            // subtitle starts where the user clicked, not at the gap's left edge.
            return ret;
        }

        /// <summary>
		/// 开始时间点不能在同一条字幕两个时间段，也不能在其他字幕时间段内。
		/// 该函数用于寻找最合适字幕开始时间点，不能再原字幕时间段内，防止添加字幕重叠
        /// 最开始其实是在所有字幕时间点寻找，效率不高，进行优化，
        /// arg: t 指定时间
        /// </summary>
        /// <param name="t"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private TimeRegion FindInnerLimit(double t, double start, double end)
        {
            if (CurrentSet == null) return null;

            SubtitleInfo left = null;
            SubtitleInfo right = null;

            int n = CurrentSet.Count;

            for (int i = 0; i < n; i++)
            {
                // Within 0.1 s of any subtitle on screen there is no room to start one, and null
                // is returned.
                SubtitleInfo item = CurrentSet[i];

                //在允许的时间范围内，由于字幕是根据时间点进行排序的，因此按下空格时是可以选择不连续的字幕时间段进行编辑，
                //如果存在不满足此情况的则返回nul，这里满足是编辑无意义，因此进行崩溃返回
				if (item.Start - 0.1 < t && item.End + 0.1 > t) return null;	// 0.1 为最小时间段间隔

				// 获取当前时间段的左侧字幕
				if (item.End < t)
                {
                    // The nearest subtitle ending before t and the nearest starting after it bound
                    // the gap.
                    if (left == null || item.End > left.End) left = item;
                }
                //获取当前时间段的右侧字幕
                else if (item.Start > t)
                {
                    if (right == null || item.Start < right.Start) right = item;
                }
            }

            //在字幕时间范围里面这里指的是，每条字幕时间段都有可能分布在其他字幕时间点上，因此需要一一遍例计算其最合适的插入位置
            if (left != null) start = Math.Max(left.End, start);
            // With subtitles at 10–11 s and 14–15 s, t = 12 and a window of 7.35–17.34, start
            // becomes 11 and end 14.
            if (right != null) end = Math.Min(right.Start, end);

            if (AccountSession.Instance.Video != null)
            {
                // The video narrows the range further to its editable segment around t; start ==
                // -1 means t lies in no such segment.
                AccountSession.Instance.Video.GetStartEnd(t, end, ref start, ref end);
                if (start == -1) return null;
            }

            TimeRegion ret = new TimeRegion();
            // A 0.1 s margin is kept from each neighbour, inside 0 and the video length; the
            // example above gives 11.1–13.9.
            ret.LeftTime = Math.Max(0, start + 0.1);
            ret.RightTime = Math.Min(AccountSession.Instance.Player.TotalTime, end - 0.1);
            // WidthPerSecond lets drag handlers turn pixels into seconds.
            ret.WidthPerSecond = 100 * SampleWidth;
            ret.AnchorTime = Player.Current;
            ret.AnchorX = this.Width / 2;

            return ret;
        }

         /// <summary>
         /// 查找某一时间段字幕区域边界
         /// </summary>
         /// <param name="item"></param>
         /// <returns></returns>
        public PointD FindLimit(SubtitleInfo item)
        {
            // Begins with the subtitle's own times; if it is not in CurrentSet, only the clamps
            // below change them.
            PointD ret = new PointD(item.Start, item.End);

            int tm = (int)(Player.Current * 100);
            int sp = Setting.SoundWindowWidthBySeconds * 100 / 2;
            // The same window edges as in Update: start/100 and end/100 seconds.
            double left = tm - sp + 1;
            double right = tm + sp;

            left /= 100;
            right /= 100;



            // Neighbours are taken by index, so CurrentSet must be in time order; a 0.02 s gap is
            // kept to neighbours and 0.1 s to the window edges.
            int i = CurrentSet.IndexOf(item);
            if (i >= 0)
            {
                //当该字幕不是字幕集第一个，则其左端点不能小于左侧字幕右端点
                if (i > 0)
                {
                    SubtitleInfo pre = CurrentSet[i - 1];
                    ret.X = pre.End+0.02;
                }
                else
                {
                    ret.X = left+0.1;
                }
                //当该字幕不是字幕集最后一个，其右端点不能大于右侧字幕左端点
                if (i < CurrentSet.Count - 1)
                {
                    SubtitleInfo next = CurrentSet[i + 1];
                    ret.Y = next.Start - 0.02;
                }
                else
                {
                    ret.Y = right-0.1;
                }
            }

            // X is the earliest allowed start and Y the latest allowed end, both kept between 0
            // and the video length.
            ret.X = Math.Max(0, ret.X);
            ret.Y = Math.Min(AccountSession.Instance.Player.TotalTime, ret.Y);

            double l = 0;
            double r = 0;

            //根据视频时间范围缩小该字幕时间范围
            AccountSession.Instance.Video.GetItemStartEnd(item.Start, out l, out r);
            // l == -1 means the start is in no video segment; otherwise both bounds are pulled
            // into that segment.
            if(l!=-1)
            {
                ret.X = Math.Max(l, ret.X);
                ret.Y = Math.Min(r, ret.Y);
            }

            return ret;
        }

        private bool CanInsert(int x)
        {
            TimeRegion limit = FindInsertLimit(x);
            // There must be at least 0.1 s from the time under the pointer to the right limit of
            // the gap.
            return limit != null && limit.RightTime - limit.LeftTime >= 0.1;
        }

	    //采样值列表
	    List<int> SampleList;

	    double currentTime;

        /// <summary>
        /// Set on each UpdateSubtitles to the subtitle FindCurrent returns for the playhead.
        /// </summary>
        public SubtitleInfo ActiveSubtitle;

	    protected void DrawBackground(Graphics g)
	    {
            // Reads the list built by Update; nothing is drawn before the first update.
            List<int> list = SampleList;
            if (list == null) return;
            if (Width < 10 || Height < 30) return;
            if (AccountSession.Instance.Video == null) return;

            try
            {
		        int W = Width;		//显示框的宽度
                int H = Height;		//显示框的高度

                // SamleW is the whole-pixel bar width rounded up so bars touch: 1000 px over 300
                // samples gives 3, and since 900 < 1000 it becomes 4; 800 px over 1000 samples
                // gives 0 and becomes 1.
                int SamleW = W / list.Count;

                if (SamleW * list.Count < W) SamleW++;
                SamleW = Math.Max(SamleW, 1);
                SampleWidth = 1f*W / list.Count;

                // Sample bytes from 0 to 255 are scaled to the height below PaddingTop.
                float RatioH = 1f * (H - PaddingTop) / 255; //每个样本波峰对应的显示的像素高度

                float x = (float)(0.5f * (W - SampleWidth* list.Count));//起始采样点的绘制始位置

                Rgb24 valid = new Rgb24(14, 112, 194);
                Rgb24 info = new Rgb24(120, 120, 120);

                g.FillRectangle(new SolidBrush(Setting.ThemeColor),new System.Drawing.Rectangle(0,0,W,H));

                SolidBrush brush = new SolidBrush(CreateColor(valid));
                SolidBrush brush1 = new SolidBrush(CreateColor(info));

                // 根据声音采样数据绘制声音波形
                for (int i = 0; i < list.Count; i++)
                {
                    float newX = (x + i * SampleWidth);

                    float t = (float)LocationToTime(newX);

                    float d = (float)list[i] * RatioH;
                    // Bars are at least 2 px tall, so silence shows as a thin line; each bar is
                    // centred vertically in the area below PaddingTop.
                    d = Math.Max(2, d);
                    double gy = PaddingTop + (H - PaddingTop - d) * 0.5;
                    int y1 = (int)(gy);

                    // Each bar's colour shows whether its time is editable: blue if it is, grey if
                    // not.
                    g.FillRectangle(AccountSession.Instance.Video.IsTimeEditable(t) ? brush : brush1, (int)Math.Round(newX), y1, SamleW, d);
                }

	            Weldania.Image.PointF line1 = new Weldania.Image.PointF( W*0.5-2, H);
	            // A 2 px white line at the centre marks the playhead, from y = 15 down.
	            g.FillRectangle(Brushes.White, line1.X, 15, 2, Height);
            }
            catch (Exception ex)
            {
                // Errors are written to the console, so a failed draw does not break painting.
                Console.WriteLine(ex);
            }
	    }

	    private System.Drawing.Color CreateColor(Rgb24 c)
	    {
	        return System.Drawing.Color.FromArgb((int)c.Red, (int)c.Green, (int)c.Blue);
	    }

		/// <summary>
		/// 绘制声音波形
		/// </summary>
		/// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode) return;

            DrawBackground(e.Graphics);
            // The base class paints after the waveform, so whatever it draws lies on top.
            base.OnPaint(e);

            // The time label is drawn only while ActiveTime holds a real value; FlushTmpSubtitle
            // resets it to MinValue.
            if (AccountSession.Instance.ActiveTime != double.MinValue)
            {
                string time = CommonHelper.FormatTimeToMiniSeconds(AccountSession.Instance.ActiveTime);
                System.Drawing.RectangleF r = new System.Drawing.RectangleF(0, 0, Width, Height);
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Near;
                e.Graphics.DrawString(time, new System.Drawing.Font("微软雅黑", 8), new SolidBrush(System.Drawing.Color.White), r,sf);
            }
        }

		internal void Clear()
		{
			// Drops the pending subtitle without adding it to the list.
			_tmp = null;
		}

        /// <summary>
        /// The subtitle being added; it has a band but is not in Player.Subtitles until
        /// FlushTmpSubtitle.
        /// </summary>
        SubtitleInfo _tmp = null;
        int _tmpX;

        /// <summary>
        /// True only while the mouse is held after starting a subtitle; it stops both
        /// UpdateTmpSubtitle and the space key from finishing that subtitle.
        /// </summary>
        bool _dragging = false;
        /// <summary>
        /// Last pointer position in screen coordinates, used for drag deltas.
        /// </summary>
        System.Drawing.Point _lastPos;
        /// <summary>
        /// Gap and pixel scale for _tmp, from FindInsertLimit; _tmp is only created after this is
        /// set.
        /// </summary>
        TimeRegion insertLimit;

        private void UCSoundDisplay_SizeChanged(object sender, EventArgs e)
        {
            // A new width changes SampleWidth, so the bands must be placed again.
            UpdateDisplay();
            Invalidate();
        }
    }
}
