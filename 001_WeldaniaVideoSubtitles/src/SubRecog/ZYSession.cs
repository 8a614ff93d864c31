namespace Weldania.Video.Subtitles.SubRecog
{
    /// <summary>
    /// Recognition by the speech server at Setting.ZYSpeechRecogUrl: ZYRecogTask's request, run
    /// on the calling thread.
    /// </summary>
    public class ZYSession
    {
        public string Recog(byte[] data, string lang)
        {
            var task = new ZYRecogTask { Data = data, Lang = lang };
            task.Run();
            return task.Result;
        }
    }
}
