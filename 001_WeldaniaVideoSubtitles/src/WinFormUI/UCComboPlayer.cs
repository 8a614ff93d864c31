/*
 * Combines a video surface, a command bar and a URL box into one player panel that drives a
 * VlcPlayer, shows its frames and overlays timed subtitles from an optional speech recognition
 * task. PlayVideo resets subtitles, closes the previous video, lazily creates the player, probes
 * duration and frame rate, then starts a Windows Forms timer whose ticks poll the play time and
 * refresh subtitles, buttons and progress. Seeks, next/prev and progress drags all end in Seek,
 * which sets the play time, applies the pause state and may restart recognition from the new
 * position. The members share _currentTime and _totalTime (seconds), _paused, _videoData and
 * _autoSubTask. ClearAutoSubTask runs before every new task is created, so only the newest task
 * feeds UpdateSubtitles.
 */
using Weldania.Media.IO;
using Weldania.Utils;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Weldania.Video.Subtitles.WinFormUI.Language;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using Weldania.Video.Subtitles.WinFormUI;


namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Implemented as an IPlayer panel. OnResize lays the surface above a 70-pixel command bar.
    /// </summary>
    public class UCComboPlayer : Panel, IPlayer
    {
        /// <summary> 状态信息回调 </summary>
        public TAction<string> OnStatusMsgChange { get; set; }

        // 弹幕按钮点击事件
        public TAction OnBarrageButtonClick { get; set; }

        /// <summary> 默认视频宽度 </summary>
        private int DefaultVideoWidth = 640;

        /// <summary> 默认视频高度 </summary>
        private int DefaultVideoHeight = 480;

        /// <summary> VLC播放器实例 </summary>
        private VlcPlayer _vlcPlayer;

        /// <summary> 视频总时长 </summary>
        private double _totalTime = 0; // in seconds.

        /// <summary> 当前播放时间 </summary>
        private double _currentTime = 0; // in seconds.

        /// <summary> 视频帧率 </summary>
        private double _frameRate = 0; // in frame-per-second.

        /// <summary> 暂停状态标志 </summary>
        private bool _paused = false;

        /// <summary> 自动字幕识别任务 </summary>
        private IAutoSubSpeechRecogTask _autoSubTask;

        /// <summary> 加载状态标志 </summary>
        private bool _isLoading = false;

        /// <summary> 上一次日志记录时间 </summary>
        private DateTime _lastLogTime = DateTime.Now;

        // 视频链接打开按钮点击回调
        private TAction _onOpenUrlClick;

        // 播放时间更新定时器
        private System.Windows.Forms.Timer _timer;

        // 当前播放的视频数据对象
        private VideoData _videoData;

        /// <summary> 是否正在跳转播放 </summary>
        private bool _isSeeking = false;

        /// <summary> 进度条拖动定时器 </summary>
        private System.Windows.Forms.Timer _traceTimer;

        /// <summary>
        /// Video area filling all but the bottom 70 pixels. It receives frames, the current
        /// subtitle, and ads, barrages and links keyed by the file hash.
        /// </summary>
        private UCComboSurface surface;
        /// <summary>
        /// Holds play toggle, next/prev, volume, progress and auto-subtitle controls. The
        /// constructor wires its callbacks.
        /// </summary>
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCComboPlayerCmdBar cmds;
        /// <summary>
        /// URL entry shown on the index page. Pressing Enter invokes the open-URL callback, and
        /// HideIndexPage detaches the box from the surface.
        /// </summary>
        private Weldania.Video.Subtitles.WinFormUI.Controls.UCAlphaBlendTextBox tbUrl;

        internal VideoData VideoData
        {
            get { return _videoData; }
        }

        public double TotalTime
        {
            get { return _totalTime; }
        }

        /// <summary> 视频显示区域控件 </summary>
        public UCComboSurface Surface
        {
            get { return this.surface; }
        }

        /// <summary> 播放器是否已结束 </summary>
        public bool Ended
        {
            // With no player created yet the control reports ended.
            get
            {
                if (_vlcPlayer != null)
                {
                    return _vlcPlayer.GetState() == VlcPlayerState.Ended;
                }
                return true;
            }
        }

        /// <summary> 播放/暂停状态控制 </summary>
        public bool Paused
        {
            // The live player state takes priority over _paused. Opening, buffering and playing
            // count as running. NothingSpecial falls back to the requested flag. Any other state,
            // such as paused, stopped or ended, counts as paused.
            get
            {
                if (_vlcPlayer != null)
                {
                    // Takes the same lock the setter holds around its Pause/Play calls.
                    lock (_vlcPlayer)
                    {
                        VlcPlayerState state = _vlcPlayer.GetState();
                        switch (state)
                        {
                            case VlcPlayerState.NothingSpecial:
                                {
                                    return _paused;
                                }

                            case VlcPlayerState.Opening:
                            case VlcPlayerState.Buffering:
                            case VlcPlayerState.Playing:
                                {
                                    return false;
                                }

                            default:
                                {
                                    return true;
                                }
                        }
                    }
                }

                return _paused;
            }
            // Compares against the derived getter rather than _paused, so a request that matches
            // the current state returns early without firing OnStateChanged. For example, setting
            // true while the player is Ended does nothing.
            set
            {
                bool oldValue = this.Paused;
                if (oldValue == value)
                    return;

                _paused = value;
                if (_paused)
                {
                    if (_vlcPlayer != null)
                    {
                        lock (_vlcPlayer)
                        {
                            _vlcPlayer.Pause();
                        }
                    }
                }
                else
                {
                    if (_vlcPlayer != null)
                    {
                        lock (_vlcPlayer)
                        {
                            // When the player has reached its end, resuming reopens the file
                            // instead of calling Play. If the last known time lies in [0, total),
                            // playback jumps back to it.
                            if (_vlcPlayer.GetState() == VlcPlayerState.Ended)
                            {
                                PlayVideoFile(_vlcPlayer.FilePath);
                                if (_currentTime >= 0 && _currentTime < _totalTime)
                                    _vlcPlayer.SetPlayTime(_currentTime);
                            }
                            else
                            {
                                _vlcPlayer.Play();
                            }
                        }
                    }
                }

                // Polls every 100 ms until the player's reported state matches the requested flag
                // and gives up after about one second. This blocks the calling thread for that
                // time.
                DateTime startTime = DateTime.Now;
                while (true)
                {
                    if (this.Paused == _paused)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(100);
                    // assume error.
                    if ((DateTime.Now - startTime).TotalSeconds > 1)
                        break;
                }

                // Fires even when the wait above timed out without the state matching.
                if (this.OnStateChanged != null)
                    OnStateChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary> 播放本地视频文件 </summary>
        /// <param name="filePath"> 视频文件路径 </param>
        private void PlayVideoFile(string filePath)
        {
            // Frames arrive through OnNewVideoFrame at DefaultVideoWidth by DefaultVideoHeight.
            // PlayVideo may have replaced these with an online stream's dimensions.
            _vlcPlayer.PlayFile(filePath,
                new Action<Bitmap>(this.OnNewVideoFrame),
                DefaultVideoWidth,
                DefaultVideoHeight);

            // Object overlays are looked up by the hash CommonHelper.CalcFileHash gives for this
            // path.
            if (Setting.IsLoadVideoObjs)
            {
                var fileHash = CommonHelper.CalcFileHash(filePath);
                var objs = VideoObjList.Load(fileHash);
                Surface.Objs = objs;
            }
        }

        public delegate void VideoChangedEventHandler(UCComboPlayer sender, System.EventArgs e);

        /// <summary>
        /// Raised on every timer tick, after each seek and when a video closes, so handlers run
        /// many times a second and should be cheap.
        /// </summary>
        public event VideoChangedEventHandler OnVideoChanged;

        public delegate void StateChangedEventHandler(UCComboPlayer sender, System.EventArgs e);

        /// <summary>
        /// Raised by the Paused setter after each change it makes.
        /// </summary>
        public event StateChangedEventHandler OnStateChanged;


        public List<AD> ADList
        {
            get { return this.surface.ADList; }
        }

        private object SyncRoot = new object();

        /// <summary>
        /// Designer container, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first so the child controls exist. Then the command bar
        /// callbacks are pointed at this player's methods.
        /// </summary>
        public UCComboPlayer()
        {
            this.InitializeComponent();

            // The callbacks are still null here, so these initial values cannot reach
            // OnVolumeChanged or OnProgressChanged.
            cmds.SetVolume(Setting.Volume);
            cmds.SetProgress(0);
            cmds.OnProgressChanged = new TAction<double>(this.OnProgressChanged);
            cmds.OnVolumeChanged = new TAction<int>(this.OnVolumeChanged);
            cmds.OnNext = new TAction(this.Next);
            cmds.OnPrev = new TAction(this.Prev);
            cmds.OnPlayToggle = new TAction(this.Toggle);
            cmds.OnAutoSubCheckedChanged = new TAction(this.CheckAutoTask);
            // Reads OnBarrageButtonClick at click time, so the handler may be assigned after
            // construction.
            cmds.OnBarrageButtonClick = () =>
            {
                if (this.OnBarrageButtonClick != null)
                    this.OnBarrageButtonClick();
            };

            // Gives the surface a back-reference to this player.
            this.surface.Owner = this;
            this.tbUrl.KeyPress += this.TbUrl_KeyPress;
        }

        /// <summary>
        /// 准备自动字幕任务
        /// </summary>
        private void PrepairAutoSubTask()
        {
            // Starts a fresh task from time 0 only when the setting allows auto subtitles and a
            // video is loaded.
            if (!Setting.EnableAutoSub)
                return;

            if (_videoData != null)
            {
                this.RunPrepareAutoSubTask();
            }
        }

        /// <summary>
        /// 检查是否开启自动字幕任务
        /// </summary>
        private void CheckAutoTask()
        {
            // Runs when the auto-subtitle checkbox changes. With the feature disabled it only
            // shows a notice and leaves any task as it is.
            if (!Setting.EnableAutoSub)
            {
                FrmMessageBox.Show("智能字幕服务正在维护中...", false);
                return;
            }

            // The current task is stopped before anything else, so unchecking the box ends
            // recognition.
            ClearAutoSubTask();

            if (this._videoData != null && cmds.IsAutoSubChecked)
            {
                var to = cmds.LangTo;
                // Only "CN" as target selects EN2CN. Any other LangTo value, including null,
                // selects CN2EN.
                if (to == "CN")
                {
                    Setting.AutoSubMode = "EN2CN";
                    _videoData.LangFrom = "EN";
                    _videoData.LangTo = "CN";
                }
                else
                {
                    Setting.AutoSubMode = "CN2EN";
                    _videoData.LangFrom = "CN";
                    _videoData.LangTo = "EN";
                }

                // Resume task
                RunAutoSubTask(Current, true);
            }
        }


        /// <summary>
        /// 准备自动字幕任务
        /// </summary>
        private void RunPrepareAutoSubTask()
        {
            // Unlike RunAutoSubTask, this ignores AutoSubMode and SubtitlesFinished, always starts
            // at 0 and does not call StartRecog.
            this.ClearAutoSubTask();

            _videoData.Clear(); // 清除原有字幕数据
            _autoSubTask = new AutoSubSpeechRecogTaskByFFmpeg(_videoData.VideoPath, _videoData.LangFrom, _videoData.LangTo, _videoData.IsOnlineVideo);
            _autoSubTask.Start(_videoData, 0);
            // Each task update redraws the subtitle for the current time.
            _autoSubTask.OnUpdate = this.UpdateSubtitles;

            SetDetectParams(_autoSubTask);
        }

        /// <summary>
        /// Copies the four detection parameters from settings into the task. Both task-creation
        /// paths and PlayVideo call it.
        /// </summary>
        private void SetDetectParams(IAutoSubSpeechRecogTask task)
        {
            task.DetectParams.Threshold = Setting.AutoSubParams.Threshold;
            task.DetectParams.HeadExtendMS = Setting.AutoSubParams.HeadExtendMS;
            task.DetectParams.SplitTimeSpanMS = Setting.AutoSubParams.SplitTimeSpanMS;
            task.DetectParams.TailExtendMS = Setting.AutoSubParams.TailExtendMS;
        }
        private bool IsAutoSubEnable
        {
            // Any mode other than "NONE" counts as enabled. PlayVideo sets "NONE"; CheckAutoTask
            // sets EN2CN or CN2EN.
            get { return Setting.AutoSubMode != "NONE"; }
        }

        /// <summary>
        /// 运行自动字幕任务
        /// </summary>
        private void RunAutoSubTask(double time, bool startRecog)
        {
            // The old task is stopped first, so the early returns below also leave no task
            // running.
            this.ClearAutoSubTask();
            if (!IsAutoSubEnable)
                return;

            // Finished subtitles, such as those received from the cloud cache, are kept instead of
            // being recognized again.
            if (_videoData.SubtitlesFinished)
                return;

            _videoData.Clear(); // 清除原有字幕数据

            // Local files use AutoSubSpeechRecogTaskByFFmpeg from the requested time. Online
            // videos before 20 s restart that task type from 0. Later positions use
            // AutoSubSpeechRecogTaskByVLC.
            if (!_videoData.IsOnlineVideo)
            {
                _autoSubTask = new AutoSubSpeechRecogTaskByFFmpeg(_videoData.VideoPath, _videoData.LangFrom, _videoData.LangTo, false);
                _autoSubTask.Start(_videoData, time);
            }
            else
            {
                if (time < 20)
                {
                    _autoSubTask = new AutoSubSpeechRecogTaskByFFmpeg(_videoData.VideoPath, _videoData.LangFrom, _videoData.LangTo, true);
                    _autoSubTask.Start(_videoData, 0);
                }
                else
                {
                    _autoSubTask = new AutoSubSpeechRecogTaskByVLC(_videoData.VideoPath, _videoData.LangFrom, _videoData.LangTo);
                    // For a seek to 95 s this task starts at 115 s.
                    _autoSubTask.Start(_videoData, time + 20); // 往前20秒粗粒度计算音频特征值
                }
            }

            SetDetectParams(_autoSubTask);
            if (startRecog)
                _autoSubTask.StartRecog();
            // Updates go to UpdateSubtitles only through this assignment.
            _autoSubTask.OnUpdate = this.UpdateSubtitles;

        }


        /// <summary>
        /// 清除自动字幕任务
        /// </summary>
        private void ClearAutoSubTask()
        {
            // Stops and forgets the current task. Both session caches below are cleared even when
            // there was no task.
            if (_autoSubTask != null)
            {
                _autoSubTask.Stop();
                _autoSubTask = null;
            }

            // 清除语音识别任务缓存
            TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>.Instance.Clear();
            TaskSessionCache<ISubRecogTaskSession, SpeechBDRecogTaskSessionFactory>.Instance.Clear();
        }
        /// <summary> 进度条拖动处理 </summary>
        private void OnProgressChanged(double time)
        {
            // Ignored until a duration is known. A drag only creates a timer, and the seek happens
            // on its first tick after the default 100 ms interval. While that timer exists,
            // further drags do not create another one.
            if (_totalTime == 0)
                return;

            if (_traceTimer == null)
            {
                _traceTimer = new System.Windows.Forms.Timer();
                _traceTimer.Tick += _traceTimer_Tick;
                _traceTimer.Start();
            }
        }

        /// <summary> 音量改变处理 </summary>
        private void OnVolumeChanged(int newValue)
        {
            // The player is updated only if it exists. The saved value is what InitPlayer applies
            // to a new player.
            if (_vlcPlayer != null)
            {
                _vlcPlayer.SetVolume(newValue);
            }

            Setting.Volume = newValue;
            Setting.Save();
        }

        /// <summary> 获取视频链接 </summary>
        internal string GetUrl()
        {
            // Text equal to the placeholder prompt counts as empty, so the prompt is never
            // returned as a URL.
            string url = this.tbUrl.Text.Trim();
            if (url == this.tbUrl.Promp)
                url = string.Empty;

            return url;
        }

        /// <summary> 绑定打开文件和打开链接事件 </summary>
        public void BindEvent(TAction onOpenFileClick, TAction onOpenUrlClick)
        {
            // Also kept for the Enter-key handler on the URL box.
            this._onOpenUrlClick = onOpenUrlClick;
            surface.BindEvent(onOpenFileClick, onOpenUrlClick);
        }

        /// <summary> 调整控件大小布局 </summary>
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            // Below 80 pixels, layout is skipped, which keeps the surface height (Height - 70) at
            // least 10. At 680 high, the surface is 610 tall and the bar starts at y = 610.
            if (this.Height < 80)
                return;

            this.surface.Size = new System.Drawing.Size(this.Width, this.Height - 70);

            this.cmds.Size = new System.Drawing.Size(this.Width, 70);
            this.cmds.Location = new System.Drawing.Point(0, this.Height - 70);

            this.tbUrl.Size = new System.Drawing.Size(280, 20);
            // For a 1024x680 control with zero offset this is (352, 300).
            // Setting.IndexUriBoxOffset shifts it horizontally.
            this.tbUrl.Location = new System.Drawing.Point(
                this.Width / 2 - 160 + Setting.IndexUriBoxOffset,
                this.Height / 2 - 40);
            // With the surface as parent, the location above is relative to the surface.
            this.tbUrl.Parent = this.surface;
        }

        /// <summary> 回车键处理：触发打开链接操作 </summary>
        private void TbUrl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter triggers the open-URL callback. Handled stops the key's default processing.
            if (e.KeyChar == '\r') // 回车键响应
            {
                if (this._onOpenUrlClick != null)
                    this._onOpenUrlClick();

                e.Handled = true;
            }
        }

        /// <summary> 播放本地视频（默认非在线） </summary>
        internal void PlayVideo(string filePath)
        {
            this.PlayVideo(filePath, false);
        }

        /// <summary> 创建视频数据对象 </summary>
        private VideoData CreateVideoData(
            string filePath,
            bool isOnlineVideo,
            string langFrom = "CN",
            string langTo = "EN")
        {
            // Each call gets a new GUID as VideoId. Title and path both hold the given path.
            var vData = new VideoData();
            vData.VideoId = Guid.NewGuid().ToString();
            vData.Title = filePath;
            vData.VideoPath = filePath;
            vData.IsOnlineVideo = isOnlineVideo;
            vData.LangFrom = "CN";
            vData.LangTo = "EN";

            return vData;
        }
        /// <summary> 播放指定视频 </summary>
        /// <param name="filePath"> 视频路径 </param>
        /// <param name="isOnlineVideo"> 是否在线视频 </param>
        internal void PlayVideo(string filePath, bool isOnlineVideo)
        {
            // Order matters. Subtitles and ads are cleared and the previous video closed, which
            // detaches its tick handler, before the player is created and unpaused for the new
            // VideoData.
            this.ResetSubtitles();

            if (this.surface != null)
                this.surface.ClearAds();

            this.CloseVideo(false);

            // While set, OnNewVideoFrame drops frames. It is cleared only after PlayVideoFile
            // below.
            _isLoading = true;
            this.InitPlayer();
            this.Paused = false;

            _videoData = CreateVideoData(filePath, isOnlineVideo, "CN", "EN");

            // Online videos keep 25 fps as the tick rate.
            double FPS = 25;
            if (!isOnlineVideo)
            {
                // Probe errors are swallowed. CloseVideo already zeroed _totalTime, so a failed
                // probe leaves 0 and triggers the check below.
                try
                {
                    using (var mf = new MediaFile(filePath))
                    {
                        _totalTime = mf.Duration.TotalSeconds;
                        _frameRate = mf.VideoStream.FrameRate;
                    }
                }
                catch
                {
                }

                if (_totalTime <= 0)
                {
                    // Throws after the player was already created and unpaused. The caller has to
                    // handle the exception.
                    throw new NotImplementedException(SR.VideoParsingFailedSR);
                }

                // Clamped to 1..60 fps. For example, 29.97 fps gives a 33 ms interval, and 120 fps
                // is capped to 60, which gives 17 ms.
                FPS = _frameRate; // 修正FPS为视频实际帧率
                FPS = Math.Min(60, FPS);
                FPS = Math.Max(1, FPS);
            }
            else
            {
                _totalTime = 0;
                try
                {
                    using (var mf = new MediaFile(filePath))
                    {
                        // The stream's size replaces the frame size for this and later PlayFile
                        // calls.
                        if (mf.VideoStream != null)
                        {
                            _totalTime = mf.Duration.TotalSeconds;
                            DefaultVideoWidth = mf.VideoStream.Width;
                            DefaultVideoHeight = mf.VideoStream.Height;
                        }
                    }
                }
                catch
                {
                }

                // An online source without a known duration shows a message and returns before the
                // timer starts or the file plays.
                if (_totalTime == 0)
                {
                    FrmMessageBox.Show(SR.VideoLoadingFailedSR, false);
                    return;
                }
            }

            this.HideIndexPage();

            // 用于更新字幕、进度的定时器
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = (int)Math.Round(1000d / FPS);
            _timer.Start();
            // Ticks come through the message loop, so attaching the handler right after Start
            // still catches the first tick.
            _timer.Tick += this.OnTick;
            this.UpdateCommands();

            // May create a task that the mode reset below stops again.
            this.PrepairAutoSubTask();

            var fileHash = CommonHelper.CalcFileHash(filePath);
            this.surface.FileHash = fileHash;

            // Online videos are keyed as "url" plus the absolute value of the path's
            // string.GetHashCode. Local videos are keyed by the file hash.
            string cloudVideoId = fileHash;
            if (this._videoData.IsOnlineVideo)
                cloudVideoId = "url" + Math.Abs(this._videoData.VideoPath.GetHashCode()).ToString();

            // The lookup runs asynchronously. Its result is applied only if the returned VideoId
            // matches this key.
            if (Setting.AutoSub_UseCloudCache)
            {
                // LoadVideo
                AsyncInvoke<VideoData> a = new AsyncInvoke<VideoData>(() => AutoSubSession.Instance.Get(cloudVideoId));
                a.OnComplete(this.AfterReceivedCloudVideoSubtitleData);
                a.AsyncRun();
            }

            // 关闭智能字幕功能
            Setting.AutoSubMode = "NONE";

            // Reapplies the settings to the task PrepairAutoSubTask may have created.
            if (_autoSubTask != null)
                this.SetDetectParams(_autoSubTask);
            // With mode "NONE", the subtitles are cleared and the task stopped. Otherwise the
            // language pair comes from the mode, and the task either stops because subtitles are
            // finished or switches language and starts recognizing.
            if (Setting.AutoSubMode == "NONE")
            {
                if (_videoData.Subtitles != null)
                    _videoData.Subtitles.Clear();

                this.ClearAutoSubTask();
            }
            else
            {
                string from = "CN", to = "EN";
                if (Setting.AutoSubMode == "EN2CN")
                {
                    from = "EN";
                    to = "CN";
                }

                _videoData.LangFrom = from;
                _videoData.LangTo = to;

                if (_videoData.SubtitlesFinished)
                {
                    _autoSubTask.Stop();
                }
                else
                {
                    _autoSubTask.ChangeLang(from, to);
                    _autoSubTask.StartRecog();
                }

                FrmNote.ShowDialog(SR.LoadingvideoSR + " …", 3000);
            }

            // The file is opened only after timer, task and cloud lookup are set up. Clearing
            // _isLoading then lets frames reach the surface.
            PlayVideoFile(filePath);
            _isLoading = false;

            {
                // 从服务端加载视频广告数据
                surface.LoadAd(fileHash, this.OnADListLoaded);

                // 从本地缓存加载弹幕数据
                surface.LoadBarranges(fileHash);

                // 从本地缓存加载视频链接数据
                surface.LoadVideoLinks(fileHash);

                // 从本地缓存加载自动匹配视频链接数据
                surface.LoadMatchedVideoLinks(fileHash, filePath);
                // Only local videos store FileHash, which AddBarrage and the cloud match use.
                if (!this._videoData.IsOnlineVideo)
                    this._videoData.FileHash = fileHash;
            }
        }

        /// <summary> 加载云端字幕数据并匹配 </summary>
        private void AfterReceivedCloudVideoSubtitleData(VideoData vData)
        {
            // Recomputes the key used for the lookup. On a match, the cloud subtitles replace the
            // current ones and are marked finished, so RunAutoSubTask will not recognize again. A
            // null result or a different key, for example after another video was opened, is
            // ignored.
            if (vData != null)
            {
                string fileHash = this._videoData.FileHash;
                if (this._videoData.IsOnlineVideo)
                    fileHash = "url" + Math.Abs(this._videoData.VideoPath.GetHashCode()).ToString();

                if (vData.VideoId == fileHash)
                {
                    this._videoData.Subtitles = vData.Subtitles;
                    this._videoData.SubtitlesFinished = true;
                }
            }
        }



        /// <summary> 加载本地视频链接数据（缓存迁移逻辑） </summary>
        internal void MigrateVideoAssets(string fileHash)
        {
            // Each stored asset for the hash becomes a VideoMarkData with a dash-free GUID and an
            // empty account, is added to VideoMarkSession, and is summarized on one console line.
            var aa = AccountSession.LoadAssets(fileHash);
            StringBuilder sbLog = new StringBuilder();
            foreach (var item in aa.Assets)
            {
                sbLog.AppendLine(string.Format("{0}-{1} ({2},{3}),{4},{5},{6}"
                    , item.Start, item.End, item.XPos, item.YPos, item.Type, item.Url, item.Text));

                var m = new VideoMarkData();
                m.VideoId = fileHash;
                m.Start = (float)item.Start;
                m.End = (float)item.End;
                m.XPos = (float)item.XPos;
                m.YPos = (float)item.YPos;
                m.Url = item.Url;
                m.Text = item.Text;
                // Type mapping: buy is 3, wiki and link are 2, map is 1, and info or any other
                // type is 0.
                switch (item.Type)
                {
                    case "buy":
                        m.Type = 3;
                        break;
                    case "wiki":
                        m.Type = 2;
                        break;
                    case "map":
                        m.Type = 1;
                        break;
                    case "link":
                        m.Type = 2;
                        break;
                    case "info":
                    default:
                        m.Type = 0;
                        break;
                }
                m.Id = Guid.NewGuid().ToString().Replace("-", "");
                m.Account = "";

                VideoMarkSession.Instance.Add(m);
            }

            var logStr = sbLog.ToString();
            Console.WriteLine(logStr);
        }

        /// <summary> 隐藏首页视图 </summary>
        internal void HideIndexPage()
        {
            // Detaches the URL box only if visible, so repeated calls do not fail. The surface
            // then stops drawing the index page and repaints.
            if (this.tbUrl.Visible)
            {
                this.tbUrl.Visible = false;
                this.surface.Controls.Remove(this.tbUrl);
            }

            this.surface.HideIndexPage = true;
            this.surface.Invalidate();
        }

        /// <summary> 广告加载完成回调 </summary>
        internal Action<List<AD>> OnADListLoaded { get; set; }

        /// <summary> 显示首页视图 </summary>
        internal void ShowIndexPage()
        {
            // Stops the player but keeps the instance. Clears the frame and resets progress and
            // time to zero before restoring the URL box.
            if (_vlcPlayer != null)
                _vlcPlayer.Stop();

            this.surface.Image = null;
            cmds.SetProgress(0);
            cmds.SetTime(0, 0);
            this.tbUrl.Visible = true;
            this.surface.Controls.Add(this.tbUrl);
            this.surface.HideIndexPage = false;
        }
 
        /// <summary> 重置字幕相关状态 </summary>
        private void ResetSubtitles()
        {
            // Removes the shown subtitle, the command bar's auto-sub list and the recognition
            // task.
            this.surface.Subtitle = null;
            this.cmds.ResetAutoSubList();
            this.ClearAutoSubTask();
        }

        /// <summary> 记录字幕未匹配日志 </summary>
        private void LogNotMatched()
        {
            // Writes at most one entry per second by comparing against _lastLogTime.
            DateTime now = DateTime.Now;
            if ((now - _lastLogTime).TotalSeconds > 1)
            {
                _lastLogTime = now;
                Log.Save("当前时间 " + this.Current.ToString("0.00") + " 秒，没有匹配的字幕", true);
            }
        }

        /// <summary> 更新字幕显示 </summary>
        private void UpdateSubtitles()
        {
            // Subtitles are shown while a recognition task exists, or when finished subtitles are
            // loaded and auto subtitles are checked.
            if (_videoData == null
                || (_autoSubTask == null && !(_videoData.SubtitlesFinished && cmds.IsAutoSubChecked)))
            {
                this.surface.Subtitle = null;
                return;
            }
            // Uses the time polled on the last tick or set by Seek.
            var found = _videoData.Find(_currentTime);
            if (found == null)
            {
                if (this.surface.Subtitle != null)
                    this.surface.Subtitle = null;

                if (Setting.LogDebugInfo)
                {
                    LogNotMatched();
                }
            }
            else
            {
                // If the shown cue has the same start and end, nothing changes. This avoids
                // rebuilding the overlay on every tick, which happens 25 to 60 times a second.
                if (this.surface.Subtitle != null)
                {
                    if (this.surface.Subtitle.Start == found.Start
                        && this.surface.Subtitle.End == found.End)
                        return;

                    this.surface.Subtitle = null;
                }

                // Text comes from the first engine's language pair. If it is empty, keys with "2"
                // appended, such as "CN2" and "EN2", select the second engine.
                string text = found.GetText(_videoData.LangFrom, _videoData.LangTo);
                bool isFirstEngine = true;
                if (string.IsNullOrEmpty(text))
                {
                    text = found.GetText(_videoData.LangFrom + "2", _videoData.LangTo + "2");
                    isFirstEngine = false;
                }

                if (!string.IsNullOrEmpty(text))
                {
                    SubtitleTextInfo sub = new SubtitleTextInfo
                    {
                        Start = found.Start,
                        End = found.End,
                        Text = text
                    };
                    this.surface.Subtitle = sub;

                    // Debug info
                    if (Setting.LogDebugInfo)
                    {
                        string log = string.Format("字幕({0}-{1}) 采用引擎 {2} - {3}",
                            sub.StartStr, sub.EndStr,
                            isFirstEngine ? "1" : "2",
                            text);
                        Log.Save(log, true);
                    }
                }
                else
                {
                    // A cue with no text from either engine leaves the surface empty, since it was
                    // cleared above.
                    if (Setting.LogDebugInfo)
                    {
                        LogNotMatched();
                    }
                    return;
                }
            }
        }

        /// <summary> 发送弹幕 </summary>
        internal void AddBarrage(string msg)
        {
            // Barrages are stored under FileHash, which only local videos have.
            if (this._videoData == null || this._videoData.IsOnlineVideo)
                return; // 在线视频不支持弹幕

            this.surface.AddBarrage(
                this._videoData.FileHash,
                msg);
        }

        /// <summary> 初始化VLC播放器 </summary>
        private void InitPlayer()
        {
            // Created once and reused across videos. The plugins folder is resolved from the
            // current working directory, so it depends on where the process was started.
            if (_vlcPlayer == null)
            {
                string vlcLibDirectory = System.Environment.CurrentDirectory + "\\plugins\\";
                _vlcPlayer = new VlcPlayer(vlcLibDirectory);
                _vlcPlayer.SetVolume(Setting.Volume);
            }
        }

        /// <summary> 处理视频新帧数据 </summary>
        private void OnNewVideoFrame(Bitmap bmp)
        {
            // Frames during loading are dropped. The surface gets its own copy of the bitmap
            // passed to the callback.
            if (_isLoading)
                return;

            surface.Current = (float)Current;
            surface.Image = bmp.Clone() as Bitmap;
        }

        /// <summary> 当前播放时间（公开属性） </summary>
        public double Current
        {
            get { return _currentTime; }
        }

        /// <summary> 播放器定时器tick回调 </summary>
        private void OnTick(object sender, System.EventArgs e)
        {
            // Returns early only when the player reports paused and a pause was requested. If the
            // player stopped by itself, for example on reaching Ended, ticks continue until the
            // end handling below pauses it.
            if (this.Paused && _paused)
            {
                return;
            }

            {
                if (!_videoData.IsOnlineVideo)
                {
                    // For local files the player's duration replaces the probed value on every
                    // tick. Online videos keep the probed value.
                    this._totalTime = _vlcPlayer.Duration();
                }


                VlcPlayerState state = _vlcPlayer.GetState();
                double curTime = _vlcPlayer.GetPlayTime();
                // A negative time means the player has no position yet, so the tick is skipped.
                if (curTime < 0)
                    return;

                this._currentTime = curTime;
                // On reaching the duration or the Ended state, the time is clamped to the total,
                // the task is told recognition must cover times below it, and playback pauses. The
                // next Toggle then rewinds to 0.
                if (_currentTime >= _totalTime
                    || (_vlcPlayer != null && _vlcPlayer.GetState() == VlcPlayerState.Ended))
                {
                    _currentTime = _totalTime;

                    if (_autoSubTask != null)
                        _autoSubTask.MustRecognizedLessThan(_currentTime);

                    this.Pause();
                }

                this.UpdateSubtitles();
                this.UpdateCommands();
                this.UpdateTimeDisplay();
                if (this.OnVideoChanged != null)
                    this.OnVideoChanged(this, EventArgs.Empty);

                // The first tick after a seek clears the flag.
                if (_isSeeking)
                    _isSeeking = false;
            }
        }

        /// <summary> 清空定时器资源 </summary>
        private void Clear()
        {
            // Zeroes all timing values and detaches and stops the tick timer.
            _currentTime = 0;
            _totalTime = 0;
            _frameRate = 0;
            if (_timer != null)
            {
                _timer.Tick -= this.OnTick;
                _timer.Stop();
                _timer = null;
            }
        }

        /// <summary> 视频跳转 </summary>
        public void Seek(double start, double end, bool pause = true)
        {
            // Jumps to the midpoint of start and end. Below 0 becomes 0; beyond the duration
            // becomes max(0.5, total - 0.5). Seek(100, 110) on a 90 s video goes to 89.5 s, and a
            // past-end target on a 0.8 s clip goes to 0.5 s.
            if (_vlcPlayer == null)
                return;

            var mid = (start + end) * 0.5;
            if (mid < 0)
                mid = 0;
            if (mid > TotalTime)
                mid = Math.Max(0.5, TotalTime - 0.5);

            // Set directly so the display shows the target before the next tick reads the player.
            _currentTime = mid;
            _vlcPlayer.SetPlayTime(mid);
            this.Paused = pause;

            this.UpdateTimeDisplay();
            if (this.OnVideoChanged != null)
                this.OnVideoChanged(this, EventArgs.Empty);

            // Only seeks that resume playback restart recognition from the new time. Paused seeks
            // keep the current task.
            if (!pause)
            {
                RunAutoSubTask(mid, true);
            }
        }

        /// <summary> 跳转并播放 </summary>
        internal void SeekAndPlay(double time)
        {
            this.Seek(time, time, false);
        }

        /// <summary> 更新按钮显示 </summary>
        public void UpdateDisplay()
        {
            this.UpdateCommands();
        }

        /// <summary> 播放/暂停切换 </summary>
        public void Toggle()
        {
            if (_vlcPlayer == null)
                return;

            // At or past the end, playback is rewound to 0 before toggling, so pressing play after
            // the end starts over.
            if (_currentTime >= _totalTime)
            {
                _vlcPlayer.Stop();
                _vlcPlayer.SetPlayTime(0);
                _currentTime = 0;
            }

            this.Paused = !Paused;

            this.UpdateCommands();
        }

        /// <summary> 暂停播放 </summary>
        public void Pause()
        {
            // Pauses the player directly, then goes through the Paused setter, which returns early
            // if the state already reads paused.
            if (!Paused)
            {
                if (_vlcPlayer != null)
                    _vlcPlayer.Pause();
            }

            this.Paused = true;
            this.UpdateCommands();
        }

        /// <summary> 更新播放/暂停按钮状态 </summary>
        private void UpdateCommands()
        {
            // Surface and command bar both mirror the derived Paused state.
            this.surface.IsPlaying = !this.Paused;
            this.cmds.IsPlaying = !this.Paused;
        }


        /// <summary> 更新进度条时间显示 </summary>
        private void UpdateTimeDisplay()
        {
            // Skipped while a drag timer is pending, so the bar keeps the dragged position. With
            // an unknown duration nothing is updated.
            if (_traceTimer != null)
                return;

            double progress = 0;
            if (_totalTime > 0)
            {
                // The ratio is clamped to 0..1; for example, 45 of 90 s gives 0.5.
                progress = Math.Min(1, _currentTime / _totalTime);
                progress = Math.Max(0, progress);
                cmds.SetProgress(progress);

                cmds.SetTime(_currentTime, _totalTime);
            }
        }

        /// <summary> 播放下一个片段 </summary>
        private void Next()
        {
            // Within 0.1 s of the end, wraps to 0. With more than 10 s left, jumps 10 s ahead.
            // Otherwise it goes to one second before the end, or to 0 if that is not ahead. At 85
            // of 90 s it goes to 89 s; at 89.5 s it goes to 0.
            if (this.Current - this.TotalTime >= -0.1)
                this.Seek(0, 0, false);
            else
                if (this.TotalTime - this.Current > 10)
                    this.Seek(this.Current + 10, this.Current + 10, false);
                else
                {
                    var toTime = this.TotalTime - 1;
                    if (toTime > this.Current)
                    {
                        this.Seek(toTime, toTime, false);
                    }
                    else
                    {
                        this.Seek(0, 0, false);
                    }
                }
        }

        /// <summary> 播放上一个片段 </summary>
        private void Prev()
        {
            // Jumps 10 s back. Seek clamps negative targets, so from 4 s it goes to 0.
            this.Seek(this.Current - 10, this.Current - 10, false);
        }

        /// <summary> 关闭视频并释放资源 </summary>
        public void CloseVideo(bool stopVlcPlayer = false)
        {
            // Pauses and optionally stops the player, zeroes times, detaches the tick timer and
            // notifies listeners. The player instance is kept for the next video.
            if (_vlcPlayer != null)
                this.Pause();

            if ((_vlcPlayer != null) & stopVlcPlayer)
            {
                _vlcPlayer.Stop();
            }

            _currentTime = 0;
            _totalTime = 0;
            this.Clear();
            // With the duration now 0, this leaves the progress bar as it was.
            this.UpdateTimeDisplay();

            if (this.OnVideoChanged != null)
                this.OnVideoChanged(this, EventArgs.Empty);
        }

        /// <summary> 音量改变并保存配置 </summary>
        private void OnVolumeChange(int newValue)
        {
            // Does the same as OnVolumeChanged: applies the volume to the player if present, then
            // saves it.
            if (_vlcPlayer != null)
                _vlcPlayer.SetVolume(newValue);

            Setting.Volume = newValue;
            Setting.Save();
        }

        # region 进度条拖动
        /// <summary>
        /// Same timer start as OnProgressChanged, without the zero-duration check.
        /// </summary>
        private void trace_ValueChanged(object sender, System.EventArgs e)
        {
            if (_traceTimer == null)
            {
                _traceTimer = new System.Windows.Forms.Timer();
                _traceTimer.Tick += _traceTimer_Tick;
                _traceTimer.Start();
            }
        }

        /// <summary>
        /// Fires once: it reads the bar's fraction, seeks there with playback, then drops the timer
        /// so UpdateTimeDisplay drives the bar again. A fraction of 0.25 on a 120 s video seeks to
        /// 30 s.
        /// </summary>
        private void _traceTimer_Tick(object sender, EventArgs e)
        {
            this.UpdateCommands();

            double toTime = this._totalTime * cmds.GetProgress();
            this.Seek(toTime, toTime, false);

            _traceTimer.Stop();
            _traceTimer = null;

            this.UpdateTimeDisplay();
        }
        #endregion


        /// <summary>
        /// Disposes the designer container; the child controls are disposed through the base
        /// Control.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the three child controls. The null callbacks set here are replaced in the
        /// constructor, and the sizes are recomputed by OnResize.
        /// </summary>
        private void InitializeComponent()
        {
            BarrageSet barrageSet1 = new BarrageSet();
            this.tbUrl = new Weldania.Video.Subtitles.WinFormUI.Controls.UCAlphaBlendTextBox();
            this.surface = new UCComboSurface();
            this.cmds = new Weldania.Video.Subtitles.WinFormUI.Controls.UCComboPlayerCmdBar();
            this.SuspendLayout();
            // 
            // tbUrl
            // 
            this.tbUrl.BackAlpha = 0;
            this.tbUrl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.tbUrl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbUrl.Font = new System.Drawing.Font("NSimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tbUrl.ForeColor = System.Drawing.Color.White;
            this.tbUrl.Location = new System.Drawing.Point(0, 0);
            this.tbUrl.MaxLength = 512;
            this.tbUrl.Name = "tbUrl";
            this.tbUrl.Promp = SR.NetworkAddressSR;
            this.tbUrl.Size = new System.Drawing.Size(100, 21);
            this.tbUrl.TabIndex = 0;
            this.tbUrl.Text = SR.NetworkAddressSR;
            // 
            // surface
            // 
            this.surface.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(8)))), ((int)(((byte)(1)))), ((int)(((byte)(16)))));
            this.surface.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.surface.Barrages = barrageSet1;
            this.surface.BarragesVisible = true;
            this.surface.Current = 0F;
            this.surface.Image = null;
            this.surface.IsPlaying = false;
            this.surface.Location = new System.Drawing.Point(0, 0);
            this.surface.Name = "player";
            this.surface.Size = new System.Drawing.Size(100, 100);
            this.surface.Subtitle = null;
            this.surface.TabIndex = 0;
            this.surface.Text = "ucWelcome1";
            // 
            // cmds
            // 
            this.cmds.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(41)))), ((int)(((byte)(52)))));
            this.cmds.IsPlaying = false;
            this.cmds.Location = new System.Drawing.Point(0, 0);
            this.cmds.Name = "cmds";
            this.cmds.OnAutoSubCheckedChanged = null;
            this.cmds.OnBarrageButtonClick = null;
            this.cmds.OnNext = null;
            this.cmds.OnPlayToggle = null;
            this.cmds.OnPrev = null;
            this.cmds.OnProgressChanged = null;
            this.cmds.OnVolumeChanged = null;
            this.cmds.Size = new System.Drawing.Size(1280, 70);
            this.cmds.TabIndex = 0;
            // 
            // UCComboPlayer
            // 
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.tbUrl);
            this.Controls.Add(this.surface);
            this.Controls.Add(this.cmds);
            this.Size = new System.Drawing.Size(1024, 680);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }
}
