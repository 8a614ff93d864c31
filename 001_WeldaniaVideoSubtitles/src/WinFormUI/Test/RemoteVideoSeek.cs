/*
 * Manual check of seeking a remote video by byte offset. It seeks to byte 1000000 and prints the
 * seconds taken to reach the first frame. Each of the 100 passes then reads six frames and shows
 * the sixth in a modal form, so every dialog must be closed before the loop continues.
 */
using System;

namespace Weldania.Video.Subtitles.WinFormUI.Test
{
    public class RemoteVideoSeek
    {
        public static void TestSeekByBytes()
        {
            using (var reader = new Weldania.Media.IO.MediaFile("http://video.example/site/video.flv"))
            {
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();
                bool success = reader.SeekFile(1000000);

                for (int i = 0; i < 100; i++)
                {
                    reader.VideoStream.NextFrame();
                    if (i == 0)
                    {
                        watch.Stop();
                        double secs = watch.Elapsed.TotalSeconds;
                        Console.WriteLine(secs);
                    }
                    reader.VideoStream.NextFrame();
                    reader.VideoStream.NextFrame();
                    reader.VideoStream.NextFrame();
                    reader.VideoStream.NextFrame();
                    using (var frm = new System.Windows.Forms.Form { BackgroundImage = reader.VideoStream.NextFrame().ToBitmap(), BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom }) frm.ShowDialog();
                }
            }
        }
    }
}
