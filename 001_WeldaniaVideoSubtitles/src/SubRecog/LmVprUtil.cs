/*
 * Declares pointer-based callback signatures for session events and cancellation checks, and an
 * integer rectangle struct holding left, right, top and bottom edges.
 */
using System;

namespace Weldania.Video.Subtitles.SubRecog
{
    public unsafe delegate int EventDelegate(IntPtr pCustumId, IntPtr hSession, int msgtype, IntPtr pMsg, int nMsgLen);

    public unsafe delegate bool OnAudioTaskCancelCheckEvent();



    public unsafe struct XRect
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;
    }

}
