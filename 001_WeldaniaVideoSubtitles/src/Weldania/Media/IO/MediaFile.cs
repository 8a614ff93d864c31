using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Weldania.Media.IO
{
    /// <summary>
    /// A media file or URL. ffprobe reports its streams when it is opened; each stream is then
    /// decoded by its own ffmpeg process, which writes raw samples or RGB frames to a pipe.
    /// Throws IOException when ffprobe cannot read the input.
    /// </summary>
    public class MediaFile : IDisposable
    {
        public MediaFile(string filename)
        {
            Filename = filename;
            var info = Probe(filename);
            RawDuration = Number(info, "format.duration");
            Size = (long)Number(info, "format.size");
            BitRate = Number(info, "format.bit_rate");
            for (int i = 0; info.ContainsKey("streams.stream." + i + ".codec_type"); i++)
            {
                var key = "streams.stream." + i + ".";
                var type = info[key + "codec_type"];
                if (type == "audio" && AudioStream == null && Number(info, key + "channels") > 0)
                {
                    AudioStream = new AudioDecoder(this, (int)Number(info, key + "sample_rate"),
                        (int)Number(info, key + "channels"), Number(info, key + "duration"));
                }
                else if (type == "video" && VideoStream == null && Number(info, key + "disposition.attached_pic") == 0)
                {
                    var rate = Number(info, key + "avg_frame_rate");
                    if (rate <= 0) rate = Number(info, key + "r_frame_rate");
                    VideoStream = new VideoDecoder(this, (int)Number(info, key + "width"), (int)Number(info, key + "height"),
                        rate, (int)Number(info, key + "nb_frames"), Number(info, key + "duration"));
                }
            }
            if (RawDuration <= 0)
            {
                if (AudioStream != null) RawDuration = AudioStream.Duration.TotalSeconds;
                if (VideoStream != null) RawDuration = Math.Max(RawDuration, VideoStream.Duration.TotalSeconds);
            }
        }

        public string Filename { get; private set; }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public double RawDuration { get; private set; }

        public TimeSpan Duration { get { return TimeSpan.FromSeconds(RawDuration); } }

        /// <summary>
        /// The first audio stream, or null.
        /// </summary>
        public AudioDecoder AudioStream { get; private set; }

        /// <summary>
        /// The first video stream that is not a cover picture, or null.
        /// </summary>
        public VideoDecoder VideoStream { get; private set; }

        internal long Size { get; private set; }

        internal double BitRate { get; private set; }

        /// <summary>
        /// Moves every stream to the given second. With keyFrame the decoders start at the key
        /// frame before it; otherwise decoding starts exactly there.
        /// </summary>
        public void Seek(double seconds, bool keyFrame)
        {
            if (AudioStream != null) AudioStream.SeekTo(seconds, keyFrame);
            if (VideoStream != null) VideoStream.SeekTo(seconds, keyFrame);
        }

        /// <summary>
        /// Seeks to a byte offset, turned into time through the overall bit rate. False when the
        /// offset lies outside the file or the bit rate is unknown.
        /// </summary>
        public bool SeekFile(long position)
        {
            if (BitRate <= 0 || position < 0 || (Size > 0 && position >= Size)) return false;
            Seek(position * 8.0 / BitRate, true);
            return true;
        }

        public void Dispose()
        {
            if (AudioStream != null) AudioStream.Close();
            if (VideoStream != null) VideoStream.Close();
        }

        private static Dictionary<string, string> Probe(string filename)
        {
            var info = new Dictionary<string, string>();
            using (var p = Start("ffprobe", "-v error -of flat -show_entries format=duration,size,bit_rate"
                + ":stream=codec_type,width,height,avg_frame_rate,r_frame_rate,nb_frames,sample_rate,channels,duration"
                + ":stream_disposition=attached_pic -i " + Quote(filename)))
            {
                string line;
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    int i = line.IndexOf('=');
                    if (i > 0) info[line.Substring(0, i)] = line.Substring(i + 1).Trim('"');
                }
                p.WaitForExit();
                if (p.ExitCode != 0 || !info.ContainsKey("streams.stream.0.codec_type"))
                    throw new IOException("Cannot open media: " + filename);
            }
            return info;
        }

        /// <summary>
        /// Reads a number or a fraction such as "25/1"; missing or "N/A" values give 0.
        /// </summary>
        private static double Number(Dictionary<string, string> info, string key)
        {
            string s;
            double a, b;
            if (!info.TryGetValue(key, out s)) return 0;
            var parts = s.Split('/');
            if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out a)) return 0;
            if (parts.Length == 2)
                return double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out b) && b != 0 ? a / b : 0;
            return a;
        }

        internal static Process Start(string program, string arguments)
        {
            var psi = new ProcessStartInfo(program, arguments);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            return Process.Start(psi);
        }

        internal static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
