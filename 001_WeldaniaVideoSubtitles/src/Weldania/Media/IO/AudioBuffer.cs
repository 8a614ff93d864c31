using System;
using System.Runtime.InteropServices;

namespace Weldania.Media.IO
{
    /// <summary>
    /// Unmanaged bytes that AudioDecoder.ReadAudioFrame fills; Length is the part in use.
    /// </summary>
    public unsafe class AudioBuffer
    {
        public AudioBuffer(int capacity)
        {
            Capacity = capacity;
            Data = (byte*)Marshal.AllocHGlobal(capacity);
        }

        ~AudioBuffer()
        {
            Marshal.FreeHGlobal((IntPtr)Data);
        }

        public byte* Data { get; private set; }

        public int Capacity { get; private set; }

        public int Length { get; set; }
    }
}
