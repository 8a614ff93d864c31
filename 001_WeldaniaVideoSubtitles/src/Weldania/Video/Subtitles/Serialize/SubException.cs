using System;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class SubException : Exception
    {
        public SubException(string message) : base(message)
        {
        }
    }
}
