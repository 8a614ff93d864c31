/*
 * Declares a session that turns byte data plus a language into text, and a factory that creates
 * sessions and reports a thread limit.
 */
using System;

namespace Weldania.Video.Subtitles
{
    public interface ISubRecogTaskSession
    {
        String Recog(byte[] data, String lang);
        String GetEngineName();
        void Clear();

        void Stop();
    }

    public interface ITaskSessionFactory<T>
    {
        T CreateSession();

        int GetMaxThreadCount();
    }

}
