/*
 * Fixed-size ring buffer. Writes and reads advance separate running counters, and the array index
 * for each is that counter modulo Size.
 */
namespace Weldania.Video.Subtitles.WinFormUI
{
    public class MemBuff
    {
        private byte[] _buff;

        private int pos;

        private int len;

        public int Size { get; private set; }
        
        public MemBuff(int size)
        {
            Size = size;
            _buff = new byte[size];
        }

        public int Length { get { return len - pos; } }

        public void Write(byte[] data)
        {
            // Example: with Size 4 and len 6, writing starts at index 2 and wraps to 0 after index
            // 3.
            int p = len % Size;
            for (int i = 0; i < data.Length; i++)
            {
                _buff[p] = data[i];
                p++;
                len++;
                if (p >= Size) p = 0;
            }
        }

        public void Read(byte[] data)
        {
            int p = pos % Size;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = _buff[p];
                p++;
                pos++;
                if (p >= Size) p = 0;
            }
        }
        
        public void Clear()
        {
            // Resetting both counters discards unread bytes; the old array contents stay until
            // later writes overwrite them.
            len = 0;
            pos = 0;
        }
    }
}
