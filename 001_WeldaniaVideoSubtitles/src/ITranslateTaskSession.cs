/*
 * Declares a session that translates text into a given language and names its engine.
 */
namespace Weldania.Video.Subtitles
{
    public interface ITranslateTaskSession
    {
        string Translate(string txt,string lang);
        string GetEngineName();
    }

}
