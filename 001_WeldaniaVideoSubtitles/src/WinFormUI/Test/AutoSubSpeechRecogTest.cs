/*
 * Manual check that constructs an AutoSubSpeechRecogTaskByFFmpeg with fixed arguments and starts
 * it.
 */
using Weldania.Video.Subtitles;

namespace Weldania.Video.Subtitles.WinFormUI.Test
{
    class AutoSubSpeechRecogTest
    {
        public static void Test()
        {
            AutoSubSpeechRecogTaskByFFmpeg recogTask = new AutoSubSpeechRecogTaskByFFmpeg("", "CN", "EN",  false);
            recogTask.Start(null, 0);
        }
    }
}
