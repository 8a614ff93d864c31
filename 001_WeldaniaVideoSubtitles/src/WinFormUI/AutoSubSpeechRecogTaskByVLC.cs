/*
 * Feeds speech recognition like the FFmpeg variant, but the audio comes from VlcPlayer callbacks
 * instead of a decoding loop. Start creates the player from the plugins folder, plays the URL with
 * OnNewAudioFrame as the audio sink, seeks if needed and starts the translation threads. Each
 * callback's bytes are reinterpreted as 16-bit samples and appended as delivered, without rate
 * conversion. Every 1600 samples are summed into one _audioData amplitude entry before
 * DetectSubs(false) runs.
 */
using System;
using System.Linq;
using System.Threading;
using Weldania.Controls;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video;
using Weldania.Video.Subtitles.Serialize;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class AutoSubSpeechRecogTaskByVLC : BaseAutoSubSpeechRecogTask, IAutoSubSpeechRecogTask
    {
        VlcPlayer _player;

        public AutoSubSpeechRecogTaskByVLC(string url, string langFrom, string langTo)
            : base(url, langFrom, langTo)
        {
        }

        unsafe void RunDetect(byte[] data)
        {
            // An empty buffer signals the end of the audio and flushes detection.
            if (data.Length == 0)
                DetectSubs(true);
            else
            {
                // float--16位
                short[] pcm = new short[data.Length / 2];
                int cout = pcm.Length;
                // Each byte pair is copied as one short in machine byte order; an odd trailing
                // byte is dropped because pcm holds data.Length / 2 entries.
                fixed (byte* f = data)
                {
                    fixed (short* e = pcm)
                    {
                        short* pf = (short*)f;
                        short* pe = e;
                        for (int i = 0; i < cout; i++)
                        {
                            *pe = *pf;
                            pf++;
                            pe++;
                        }
                    }
                }

                lock (base.SyncRoot)
                {
                    for (int i = 0; i < pcm.Length; i++)
                    {
                        short v = pcm[i];
                        // Uses the same 1600-sample blocks and amplitude scaling as the FFmpeg
                        // task.
                        int sep = _pcmData.Count / 1600;
                        _pcmData.Add(v);

                        lock (AudioDataSyncRoot)
                        {
                            if (sep < _audioData.Count)
                                _audioData[sep] += Math.Abs(v * (1.0 / short.MaxValue / 1600));
                            else
                                _audioData.Add(Math.Abs(v * (1.0 / short.MaxValue / 1600)));
                        }
                    }
                }

                DetectSubs(false);
            }
        }

        /// <summary>
        /// Video frames are ignored; only audio drives recognition.
        /// </summary>
        private void OnNewVideoFrame(System.Drawing.Bitmap bmp)
        {

        }

        private void OnNewAudioFrame(byte[] data, double time)
        {
            RunDetect(data);
        }

        public override void Start(Weldania.Video.Subtitles.Serialize.VideoData videoData, double time)
        {
            _time0 = time;
            _stopped = false;
            _videoData = videoData;
            // The plugin path is built with a backslash, in Windows style, under the current
            // directory.
            string currentPluginDirectory = Environment.CurrentDirectory + @"\plugins\";
            _player = new VlcPlayer(currentPluginDirectory);
            _player.PlayFile(_url, OnNewAudioFrame, OnNewVideoFrame, 120, 60);
            if (time > 0)
                _player.SetPlayTime(time);
            foreach (Thread item in _translateThreads)
            {
                item.Start();
            }
        }

        /// <summary>
        /// Must follow Start, because _player is created only there.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            _player.Stop();
        }
    }
}
