/*
 * Reads one video frame per subtitle span, crops it, and sends it as a SubImageRecogAction to a
 * single-threaded SubTaskWorker for text recognition. In full mode the whole frame is sent;
 * otherwise only its bottom 30 percent is sent, and Name reflects the mode. Recog blocks until
 * every action finishes or Stop is called, checking the stop flag between subtitles and while it
 * waits.
 */
using System.Collections.Generic;
using Weldania.Media.IO;
using Weldania.Image;
using System.Threading;
using Weldania.Video.Subtitles.WinFormUI.Controls;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    //图像识别
    public class ImageRecogTask
    {
        //线程
        private const int ImageRecogThreadCount = 1;

        /// <summary>
        /// 全图识别
        /// </summary>
        internal bool IsFullRecog { get; set; }

        /// <summary>
        /// 识别字幕语言
        /// </summary>
        public Langs Lang { get; set; }

        /// <summary>
        /// 任务名
        /// </summary>
        public string Name { get { return IsFullRecog ? "片头片尾识别" : "字幕识别"; } }
        /// <summary>
        /// 当识别到字幕时
        /// </summary>
        public OnSubDetectedAction OnSubDetected { get; set; }

        private MediaFile _reader;
        private bool _stopped = false;
        private SubTaskWorker _worker = null;

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="reader"></param>
        public ImageRecogTask(MediaFile reader, bool fullRecog)
        {
            _reader = reader;
            this.IsFullRecog = fullRecog;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            return true;
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            _stopped = false;
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            _stopped = true;
        }

        private void ClearWorker()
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

        /// <summary>
        /// 异步进行字幕识别
        /// </summary>
        /// <param name="subtitles"></param>
        public void Recog(List<SubtitleInfo> subtitles)
        {
            // Any pool from an earlier Recog is stopped first, so GetFinishedCount reports only
            // this run.
            ClearWorker();

            _worker = new SubTaskWorker(ImageRecogThreadCount);
            _worker.Start();

            // Fraction of the frame height to keep, measured up from the bottom.
            var height = IsFullRecog ? 1.0 : 0.3;

            // A separate MediaFile is opened on the same path and disposed at the end, so the
            // seeks below move its own decoder rather than the reader passed in.
            using (var mediafile = new Weldania.Media.IO.MediaFile(this._reader.Filename))
            {
                var decoder = mediafile.VideoStream;
                for (int i = 0; i < subtitles.Count; ++i)
                {
                    //终止？
                    if (_stopped)
                    {
                        _worker.Stopped = true;
                        return;
                    }

                    var sub = subtitles[i];
                    // Seeks into the subtitle's span and takes the next decoded frame; a null
                    // frame skips that subtitle.
                    VideoHelper.SeekVideo(decoder, sub.Start, sub.End);
                    var frame = decoder.NextFrame();
                    if (frame != null)
                    {
                        try
                        {
                            // Frames 10 px high or less are skipped.
                            if (frame.Height > 10)
                            {
                                // Example: a 1920x1080 frame in normal mode gives a 1920x324 crop,
                                // copied from row 756 down to the bottom.
                                var crop = new Weldania.Image.ImageRgb24(frame.Width, (int)(frame.Height * height));
                                crop.CopyFrom(frame, new PointS(0, frame.Height - crop.Height), crop.Rect, new PointS());
                                var data = crop.ToJpegData(60);

                                // Back-pressure: the loop polls every 2 seconds until at most 10
                                // actions are unfinished before adding another.
                                while (_worker.GetUnfinishedCount() > 10)
                                {
                                    Thread.Sleep(2000);
                                }
                                SubImageRecogAction recog = new SubImageRecogAction();
                                recog.Data = data;
                                recog.Subtitle = sub;
                                recog.Lang = AccountSession.Instance.Video.LangFrom;
                                recog.OnSubDetected = OnSubDetected;
                                _worker.Add(recog);

                                crop.Dispose();
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // The decoded frame is released whether its crop was sent, skipped or
                            // failed.
                            frame.Dispose();
                        }
                    }
                }

                // Waits for the pool to drain, but returns early if Stop is called.
                while (_worker.GetUnfinishedCount() > 0)
                {
                    if (_stopped)
                    {
                        _worker.Stopped = true;
                        return;
                    }
                    Thread.Sleep(2000);
                }
            }
        }
    }
}
