/*
 * A WinForms user control that opens a media file, plays it through a VLC-based player, and keeps
 * the pause state, time display and slider in step with playback. LoadVideo reads duration and
 * frame rate with MediaFile, loads or builds a sound spectrum cached by file hash, and starts a
 * timer whose OnTick polls the VLC player's time and state. Seek, PlayTimeSpan, Toogle and the
 * slider's delayed seek all move _currentTime and the player together, then call UpdateTimeDisplay
 * and the AfterTime hook. PausedTime is a stop point that UpdateTimeDisplay pauses at once Current
 * passes it. Subclasses supply CanPlay, UpdateTimeDisplayCore, AfterTime and ClearCore.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using Weldania.Utils;
    using Weldania.Media.IO;
    using Weldania.Utils.WinForm;
    using Weldania.Image;
    using System.Drawing;
    using Action = Weldania.Utils.WinForm.Action<string>;

    public class BaseWorkspace : UserControl
    {
        #region VideoChangedEventHandler
        public delegate void VideoChangedEventHandler(BaseWorkspace sender, EventArgs e);
        /// <summary>
        /// Raised after each polled tick, after a seek and after CloseVideo, so listeners can
        /// redraw at the new position.
        /// </summary>
        public event VideoChangedEventHandler OnVideoChanged;
        /// <summary>
        /// Hepler function that fires VideoChangedEvent
        /// </summary>
        internal void FireVideoChangedEvent()
        {
            if (null != OnVideoChanged) OnVideoChanged(this, EventArgs.Empty);
        }
        #endregion
        public delegate void StateChangedEventHandler(BaseWorkspace sender, EventArgs e);
        /// <summary>
        /// Raised at the end of the Paused setter, but only when the requested value differed from
        /// the current one.
        /// </summary>
        public event StateChangedEventHandler OnStateChanged;
        public TAction OnOpenVideo = null;
        public TAction<string> OnOpenFile = null;
        public TAction<string> OnOpenSubtitleFile = null;

        /// <summary>
        /// Media file reader, which provideds amount of information about media stream (audio, video),
        /// and also allows to decode it.
        /// </summary>
        protected MediaFile _reader = null;
        protected string _videoPath = null;

        /// <summary>
        /// Total video time in seconds
        /// </summary>
        protected double _totalTime;

        /// <summary>
        /// Currentm position in seconds
        /// </summary>
        protected double _currentTime;
        protected double _frameRate;
        // for simulating of video playing
        protected Timer _timer = null, _statusTimer = null;
        internal VlcPlayer _vlcPlayer = null;
        protected UCVideoPlayer _player = null;
        protected bool _paused = false;
        protected MediaFileMode _fileMode = MediaFileMode.None;
        /// <summary>
        /// Current sample data, whose length is equal to width of trace
        /// </summary>
        protected List<Byte> _soundData = null;

        public MediaFile Reader { get { return _reader; } }
        public Action OnStatusMsgChange { get; set; }

        /// <summary>
        /// Whether the video is paused
        /// </summary>
        public bool Paused
        {
            get
            {
                // With a VLC player present its state decides, except Ended, which reports the
                // last requested _paused so a finished file reads as playing until paused.
                if (_vlcPlayer != null)
                {
                    lock (_vlcPlayer)
                    {
                        switch (_vlcPlayer.GetState())
                        {
                            case VlcPlayerState.Ended:
                                return _paused;
                            case VlcPlayerState.Opening:
                            case VlcPlayerState.Playing:
                                return false;
                            // Any other player state, such as stopped or idle, counts as paused.
                            default:
                                return true;
                        }
                    }
                }

                return _paused;
            }

            set
            {
                // Compares against the getter, so a request matching the player's reported state
                // does nothing and raises no event.
                if (Paused == value) return;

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
                            // An ended stream cannot simply resume, so the file is reopened and
                            // the last position restored if it still lies inside the duration.
                            if (_vlcPlayer.GetState() == VlcPlayerState.Ended)
                            {
                                // 重新打开播放
                                _vlcPlayer.PlayFile(_vlcPlayer.FilePath, OnNewFrame, 480, 320);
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

                // Polls the getter every 100 ms for up to about one second until the player's
                // reported state matches the request; this blocks the calling thread meanwhile.
                var now = DateTime.Now;
                while (true)
                {
                    if (Paused == _paused) break;
                    System.Threading.Thread.Sleep(100);
                    if ((DateTime.Now - now).TotalSeconds > 1)
                    {
                        break;
                    }
                }

                if (null != OnStateChanged) OnStateChanged(this, EventArgs.Empty);
            }
        }

        internal Bitmap Snap()
        {
            if (_player == null) return null;
            return _player.Snap();
        }

        /// <summary>
        /// Current sample data, whose length is equal to width of trace
        /// </summary>
        public List<Byte> Samples
        {
            get { return _soundData; }
        }

        /// <summary>
        /// Video current time
        /// </summary>
        public double Current
        {
            get { return _currentTime; }
        }

        public double TotalTime { get { return _totalTime; } }

        public int FrameWidth { get; private set; }
        public int FrameHeight { get; private set; }

        protected void ShowAudioFace()
        {
            // Zero frame size marks that no video frame is shown, since audio files display a
            // static icon instead.
            FrameWidth = 0;
            FrameHeight = 0;
            _player.Image = Properties.Resources.icon_AudioFile.CloneBitmap();
            _player.TimeString = CommonHelper.FormatTimeToMiniSeconds(Current, TotalTime);
        }

        /// <summary>
        /// Frame callback handed to PlayFile; it records the frame size and refreshes the image and
        /// time text.
        /// </summary>
        protected void OnNewFrame(Bitmap bmp)
        {
            FrameWidth = bmp.Width;
            FrameHeight = bmp.Height;

            _player.Image = bmp.CloneBitmap();
            _player.TimeString = CommonHelper.FormatTimeToMiniSeconds(Current, TotalTime);
        }

        protected void InitPlayer()
        {
            // initialize VlcPlayer
            if (_vlcPlayer == null)
            {
                // The plugins folder is resolved against the process working directory, not the
                // executable's folder.
                string plugins_path = Environment.CurrentDirectory + @"\plugins\";
                _vlcPlayer = new VlcPlayer(plugins_path);

                _player.Visible = true;
            }
        }

        protected void LoadVideo(string filePath, string videoTitle)
        {
            // A null or missing path returns silently with no state changed.
            if (filePath == null || !File.Exists(filePath)) return;

            _isLoading = true;

            _trace.ClipsBackColor = Setting.ClipHighLightBackColor;

            // 播放器初始化
            InitPlayer();

            Paused = false;
            _videoPath = filePath;
            double frameRate = 25;

            // The MediaFile reader stays open for the whole session; CloseVideo and Clear dispose
            // it.
            _reader = new MediaFile(filePath);
            _totalTime = _reader.Duration.TotalSeconds;
            _frameRate = CommonClassHelper.GetFrameRate(_reader, 15);
            _fileMode = (_reader.VideoStream != null) ? MediaFileMode.Video : MediaFileMode.Audio;

            // A non-positive duration means the file could not be parsed; the reader has already
            // been assigned at this point.
            if (_totalTime <= 0) { throw new IOException(Language.SR.VideoParsingFailedSR); }

            // The spectrum is cached per file hash; on a miss the preparation dialog is shown
            // modally before the load below reads it.
            var hash = CommonHelper.CalcFileHash(filePath);
            _soundData = VideoHelper.TryLoadSoundSpectrum(hash);
            if (_soundData == null)
            {
                var f = new FrmPrepareVideo();
                f.VideoPath = filePath;
                f.MediaFile = _reader;
                f.VideoTitle = videoTitle;
                f.ShowDialog();
            }

            _soundData = VideoHelper.LoadOrDecodeSoundSpectrum(hash, _reader, null);

            PCMHelper.CutPeak(_soundData);

            // The frame rate is clamped to 1..60 to set the tick interval: 29.97 gives
            // round(1000/29.97) = 33 ms, 120 becomes 60 giving 17 ms, 0 becomes 1 giving 1000 ms.
            frameRate = _frameRate;
            frameRate = Math.Min(60, frameRate);
            frameRate = Math.Max(1, frameRate);

            // A new timer is created on each load; Clear detaches and drops the previous one.
            _timer = new Timer();
            _timer.Interval = (int)Math.Round(1000 / frameRate);
            _timer.Start();
            _timer.Tick += OnTick;

            this.Visible = true;

            _isLoading = false;

            _vlcPlayer.PlayFile(_videoPath, OnNewFrame, 480, 320);

            UpdateCommands();
        }

        /// <summary>
        /// 关闭视频
        /// </summary>
        public virtual void CloseVideo(bool stopVlcPlayer = false)
        {
            // Pausing and stopping the tick timer only matter when a file is loaded.
            if (_reader != null)
            {
                Pause();

                if (_timer != null) _timer.Stop();

                _reader.Dispose();
                _reader = null;
                _player.Image = null;
            }

            // Without the flag the VLC player keeps its state, so only the reader side is
            // released.
            if (_vlcPlayer != null && stopVlcPlayer)
            {
                _vlcPlayer.Stop();
            }

            _currentTime = 0;
            _totalTime = 0;
            _fileMode = MediaFileMode.None;

            if (_trace != null) _trace.Clips = null;

            // Clear resets times, the stop point and samples, and calls the subclass ClearCore
            // hook.
            Clear();
            UpdateTimeDisplay();

            FireVideoChangedEvent();
        }

        protected void InitStatusTimer()
        {
            // Skipped in the designer so no timer runs at design time; at run time it refreshes
            // the play button every 100 ms.
            if (this.DesignMode == false)
            {
                _statusTimer = new Timer();
                _statusTimer.Interval = 100;
                _statusTimer.Start();
                _statusTimer.Tick += OnStatusTick;
            }
        }

        protected virtual bool CanPlay { get { return false; } }

        protected void OnTick(Object sender, EventArgs e)
        {
            // Subclasses decide when polling may run; the base class never plays.
            if (!CanPlay) return;

            // Skips only when both the player and the requested state say paused; if the player
            // reports paused while the request is to play, polling continues.
            if (Paused)
            {
                if (_paused) return;
            }

            if (_fileMode == MediaFileMode.Audio) ShowAudioFace();

            // update duration
            double duration = _vlcPlayer.Duration();
            if (duration > 0) _totalTime = duration;

            VlcPlayerState player_state = _vlcPlayer.GetState();

            double play_time = _vlcPlayer.GetPlayTime();
            // A negative play time means the player has no position yet, so this tick changes
            // nothing.
            if (play_time < 0) return;
            _currentTime = play_time;

            // Reaching the end clamps the position to the duration and pauses, which lets Toogle
            // rewind on the next press.
            if (_currentTime >= _totalTime || (_vlcPlayer != null && _vlcPlayer.GetState() == VlcPlayerState.Ended))
            {
                _currentTime = _totalTime;
                Pause();
            }

            UpdateOverlay();
        
            FireVideoChangedEvent();
        }

        public void UpdateOverlay()
        {
            UpdateCommands();
            UpdateTimeDisplay();

            // Updates corresponding CcControl by current time of video
            AfterTime(_currentTime);

            // Seeking is considered finished once one overlay refresh has run.
            if (_isSeeking) _isSeeking = false;
        }


        /// <summary>
        /// To seek the player
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="pause"></param>
        public void Seek(double start, double end, Boolean pause = true)
        {
            if (_reader == null) return;

            // Seeks to the midpoint of the span, e.g. start 10 and end 14 give 12.
            double target = 0.5 * (start + end);
            ResetPausedTime();

            if (target < 0)
            {
                target = 0;
            }

            // A target past the end is pulled back half a second but kept at least 0.5: total 100
            // and target 120 give 99.5; total 0.3 gives 0.5.
            if (target > TotalTime)
            {
                target = Math.Max(0.5, TotalTime - 0.5);
            } 

            _currentTime = target;

            _vlcPlayer.SetPlayTime(target);

            // Goes through the Paused setter, which may wait up to about a second for the player
            // to follow.
            Paused = pause;

            UpdateTimeDisplay();
            FireVideoChangedEvent();

            // after
            AfterTime(target);
        }

        protected virtual void AfterTime(double time)
        {

        }

        /// <summary>
        /// Update time display of video as well as value of trace
        /// </summary>
        protected void UpdateTimeDisplay()
        {
            // Fraction of the file played, clamped to 0..1; 30 s of 120 s gives 0.25.
            double rate = 0.0;
            if (_totalTime > 0)
            {
                rate = Math.Min(1.0, _currentTime / _totalTime);
                rate = Math.Max(0, rate);
            }

            UpdateTimeDisplayCore(rate);

            // Once playback passes the stop point it is cleared and the video paused, which ends a
            // clip started by PlayTimeSpan.
            if (this.Current > PausedTime)
            {
                ResetPausedTime();
                Paused = true;
            }
        }

        protected virtual void UpdateTimeDisplayCore(double rate) { }

        /// <summary>
        /// double.MaxValue means no stop point is set.
        /// </summary>
        protected double PausedTime = double.MaxValue;
        protected void ResetPausedTime()
        {
            PausedTime = double.MaxValue;
        }

        /// <summary>
        /// Seek video to a specified time and starts to playback
        /// </summary>
        /// <param name="time"></param>
        internal void SeekAndPlay(double time)
        {
            ResetPausedTime();
            Seek(time, time, false);
        }

        /// <summary>
        /// To play one clip whose start time and end time are specified
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void PlayTimeSpan(double start, double end)
        {
            // Seek resets the stop point, so it is set only afterwards: start 5, end 8 plays from
            // 5 and pauses just after 8; end not after start plays on.
            Seek(start, start, false);
            if (end > start) { PausedTime = end; }
            else { ResetPausedTime(); }
        }

        /// <summary>
        /// 翻转 暂停/播放 操作
        /// </summary>
        public void Toogle()
        {
            if (_reader == null) return;

            // At the end of the file, the player is stopped and rewound to zero before play is
            // toggled.
            if (_currentTime >= _totalTime)
            {
                _vlcPlayer.Stop();
                _vlcPlayer.SetPlayTime(0);
                _currentTime = 0;
            }

            Paused = !Paused;
            UpdateCommands();

            _player.Focus();
        }

        public void Pause()
        {
            if (_vlcPlayer == null) return;

            // The player is paused directly first; then the setter records the request and any
            // clip stop point is dropped.
            if (!Paused)
            {
                _vlcPlayer.Pause();
            }

            Paused = true;
            ResetPausedTime();
            UpdateCommands();
        }

        protected object SyncRoot = new object();

        protected void UpdateCommands()
        {
            // Mirrors the reported pause state onto the player's play/pause display.
            _player.IsPlaying = !Paused;
        }

        protected void OnStatusTick(object sender, EventArgs e)
        {
            UpdateCommands();
        }

        private void ShowImage(PictureBox pb, ImageRgb24 img)
        {
            // The old image is disposed only after the box holds the new one, so the control never
            // shows a disposed bitmap.
            var image = pb.Image;
            Bitmap bmp = null;
            if (img != null) bmp = img.ToBitmap();
            pb.Image = bmp;

            if (image != null) image.Dispose();
        }

        protected virtual void ClearCore() { }

        protected void Clear()
        {
            ResetPausedTime();

            _currentTime = 0;
            _totalTime = 0;
            _frameRate = 0;
            // Empties the shared spectrum list that Samples exposes.
            if (this.Samples != null) this.Samples.Clear();

            ClearCore();

            if (_reader != null)
            {
                _reader.Dispose();
                _reader = null;
            }

            if (_timer != null)
            {
                // Detaching the handler keeps a dropped timer from calling OnTick again.
                _timer.Tick -= OnTick;
                _timer.Stop();
                _timer = null;
            }
        }

        protected void OnVolumeChange(int newValue)
        {
            if (_vlcPlayer != null)
                _vlcPlayer.SetVolume(newValue);

            // The volume is both applied to the player and saved to settings.
            Setting.Volume = newValue;
            Setting.Save();
        }

        protected UCColorSlider _trace;

        protected void trace_ValueChanged(object sender, EventArgs e)
        {
            if (_reader == null || _totalTime == 0) return;

            // Delays the seek: the first slider change creates a timer, later changes while it
            // exists add nothing, and its tick reads the slider's latest value.
            if (_traceTimer == null)
            {
                _traceTimer = new Timer();
                _traceTimer.Tick += _traceTimer_Tick;
                _traceTimer.Start();
            }
        }

        protected bool _isLoading;
        protected bool _isSeeking;
        protected Timer _traceTimer;
        protected void _traceTimer_Tick(object sender, EventArgs e)
        {
            if (_trace == null) return;

            UpdateCommands();

            var value = _trace.Value;
            // Slider value maps linearly to time: value 250 of maximum 1000 on a 120 s file gives
            // 30 s.
            var newTime = value * _totalTime / _trace.Maximum;
            // Seeking from the slider leaves the video paused.
            Seek(newTime, newTime, true);
            // The timer is stopped and dropped so the next slider change starts a fresh delay.
            _traceTimer.Stop();
            _traceTimer = null;

            UpdateTimeDisplay();
        }
    }
}
