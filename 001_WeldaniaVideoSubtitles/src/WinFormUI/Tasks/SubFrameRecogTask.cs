/*
 * Recognises subtitle text from video frames. For each subtitle it decodes one frame, crops a
 * bottom band (or the whole frame in full mode), JPEG-encodes it and queues it on a one-thread
 * TaskScheduler as a SubImageRecogAction, which reports through OnSubRecoged. Recog is the driver,
 * and it opens its own MediaFile from the stored file's name. Stopping is cooperative: Stop() or
 * StopCmd.On sets _stopped, which is checked per subtitle and while waiting. Because Start() is
 * the only place that clears _stopped, call Start() again after a stop before calling Recog.
 * StopCmd must be assigned first.
 */
using System.Collections.Generic;

using Weldania.Media.IO;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Image;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class SubFrameRecogTask : IRecogTask
    {
        private const int ImageRecogThreadCount = 1;
        internal bool IsFullRecog { get; set; }

        public string Name { get { return IsFullRecog ? "片头片尾识别" : "字幕识别"; } }

        public Langs Lang { get; set; }

        public OnSubDetectedAction OnSubRecoged { get; set; }

        public Stop StopCmd { get; set; }

        /// <summary>
        /// Only the reader's Filename is used later. Recog decodes from a separate MediaFile it
        /// opens and disposes itself.
        /// </summary>
        public SubFrameRecogTask(MediaFile reader, bool fullRecog)
        {
            _reader = reader;
            IsFullRecog = fullRecog;
        }

        public bool Init()
        {
            return true;
        }

        MediaFile _reader = null;
        bool _stopped = false;
        TaskScheduler _worker = null;

        public void Start()
        {
            // Only resets the stop flag; Recog does the actual work.
            _stopped = false;
        }
        public void Stop()
        {
            _stopped = true;
        }

        /// <summary>
        /// After this, GetFinishedCount returns 0 until Recog creates a new worker.
        /// </summary>
        void ClearWorker()
        {
            if (_worker != null)
            {
                _worker.Stopped = true;
                _worker.Stop();
                _worker = null;
            }
        }

        public int GetFinishedCount()
        {
            if (_worker == null) return 0;
            return _worker.GetFinishedCount();
        }

        public void Recog(List<SubtitleInfo> subtitles)
        {
            // Any worker left from an earlier run is stopped before a new one is created.
            ClearWorker();
            //识别文字
            _worker = new TaskScheduler(ImageRecogThreadCount);
            _worker.Start();

            // Sets the share of frame height kept. For example, a 720-pixel frame in normal mode
            // yields a 216-pixel band copied from row 504 down to the bottom.
            double percent = IsFullRecog ? 1 : 0.3;
            using (var reader = new MediaFile(_reader.Filename))
            {
                VideoDecoder decoder = reader.VideoStream;
                for (int i = 0; i < subtitles.Count; i++)
                {
                    if (StopCmd.On)
                    {
                        _stopped = true;
                    }

                    if (_stopped)
                    {
                        ClearWorker();
                        return;
                    }
                    SubtitleInfo s = subtitles[i];

                    // Positions the decoder inside the subtitle's time range, so the next decoded
                    // frame should show that subtitle.
                    VideoHelper.SeekVideo(decoder, s.Start, s.End);

                    var img = decoder.NextFrame() as ImageRgb24;
                    if (img != null)
                    {
                        //截取图像中的字幕条
                        try
                        {
                            // Frames 10 pixels tall or less are skipped, and their subtitle is not
                            // queued.
                            if (img.Height > 10)
                            {
                                ImageRgb24 subImage = new ImageRgb24(img.Width, (int)(img.Height * percent));
                                subImage.CopyFrom(img, new PointS(0, img.Height - subImage.Height), subImage.Rect, new PointS());

                                byte[] data = subImage.ToJpegData(60);

                                // Throttles by polling every two seconds while more than ten jobs
                                // are pending. StopCmd breaks the wait, but the current job is
                                // still queued; the loop then stops at the next subtitle.
                                while (_worker.GetUnfinishedCount() > 10)
                                {
                                    if (StopCmd.On)
                                    {
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(2000);
                                }

                                SubImageRecogAction action = new SubImageRecogAction();
                                action.Data = data;
                                action.Subtitle = s;
                                // The language comes from the session's video, not from this
                                // task's Lang property.
                                action.Lang =AccountSession .Instance .Video .LangFrom  ;
                                action.OnSubDetected = OnSubRecoged;

                                _worker.Add(action);

                                // The action holds only the JPEG bytes, so the cropped image can
                                // be freed right away.
                                subImage.Dispose();
                            }
                        }
                        catch
                        { }
                        finally
                        {
                            // The frame is freed whether cropping succeeded or an exception
                            // skipped this subtitle.
                            img.Dispose();
                        }
                    }
                }

                // Waits for all queued recognitions to finish, checking for a stop every two
                // seconds. After a normal finish the worker is kept, so GetFinishedCount still
                // reports the final count.
                while (_worker.GetUnfinishedCount() > 0)
                {
                    if (StopCmd.On)
                    {
                        _stopped = true;
                    }

                    if (_stopped)
                    {
                        ClearWorker();
                        return;
                    }
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }
    }
}
