/*
 * Declares eight internal player states, from nothing special through playing to ended or error.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    internal enum VlcPlayerState
    {
        NothingSpecial,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Ended,
        Error,
    }
}
