using Weldania.Image;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Represents a VLC player component.
    /// </summary>
    internal class VlcPlayer
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VlcPlayer"/> class.
        /// </summary>
        public VlcPlayer(string pluginPath)
        {
            string arg = "--plugin-path=" + pluginPath;
            // Runs LibVLC with the dummy interface, without reading a user config file, without
            // showing the title on the video, and without loading subtitle files found next to the
            // media. Plugins are loaded only from the given folder.
            var Params = new[] { "-I", "dummy", "--ignore-config", "--no-video-title", "--no-sub-autodetect-file", arg };
            libvlc_instance_ = LibVlcAPI.libvlc_new(Params);

            libvlc_media_player_ = LibVlcAPI.libvlc_media_player_new(libvlc_instance_);
        }

        #endregion

        #region Properties

        public string FilePath { get; private set; }

        #endregion

        #region Methods

        #region Rendering
        private void RenderInWindow(int wndHandle)
        {
            if (libvlc_instance_ != IntPtr.Zero && wndHandle != 0)
            {
                LibVlcAPI.libvlc_media_player_set_hwnd(libvlc_media_player_, wndHandle);
            }
        }

        private void RenderVideoInMemory(IntPtr pMediaPalyer, int width, int height, Action<Bitmap> onNewFrame)
        {
            if (pMediaPalyer != IntPtr.Zero && onNewFrame != null)
            {
                _videoRenderer = new MemoryVideoFrameRenderer(pMediaPalyer);
                _videoRenderer.SetFormat(new BitmapFormat(width, height, ChromaType.RV32));
                _videoRenderer.SetCallback(onNewFrame);
            }
        }

        private void RenderAudioInMemory(IntPtr pMediaPalyer, TAction<byte[], double> onNewAudioFrame)
        {
            if (pMediaPalyer != IntPtr.Zero && onNewAudioFrame != null)
            {
                _audioRenderer = new MemoryAudioFrameRenderer(pMediaPalyer);
                // Audio is requested as signed 16-bit native samples, mono, at 16000 Hz. At this
                // rate one second of audio is 16000 * 2 = 32000 bytes.
                _audioRenderer.SetFormat(new AudioFormat(), 16000, 1);
                _audioRenderer.SetCallback(onNewAudioFrame);
            }
        }
        #endregion

        #region PlayMethod
        public void PlayFile(string filePath, int wndHandle)
        {
            PlayFileCore(filePath, null, wndHandle, 0, 0, null);
        }
        
        public void PlayFile(string filePath, Action<Bitmap> onNewFrame, int dftWidth = 480, int dftHeight = 320)
        {
            PlayFileCore(filePath, onNewFrame, 0, dftWidth, dftHeight, null);
        }
        
        public void PlayFile(string filePath, TAction<byte[], double> onNewAudioFrame, Action<Bitmap> onNewVideoFrame, int dftWidth = 480, int dftHeight = 320)
        {
            PlayFileCore(filePath, onNewVideoFrame, 0, dftWidth, dftHeight, onNewAudioFrame);
        }
        
        private unsafe void PlayFileCore(string filePath, Action<Bitmap> onNewVideoFrame, int wndHandle, int dftWidth, int dftHeight, TAction<byte[], double> onNewAudioFrame)
        {
            // The new media is created before the current playback is stopped. If creation fails,
            // the player is still stopped, and the old media and FilePath are kept.
            IntPtr pMedia = LibVlcAPI.libvlc_media_new_path(libvlc_instance_, filePath);

            Stop();
            if (pMedia != IntPtr.Zero)
            {
                // Releases the previous media so that each media is released only once, when it is
                // replaced.
                if (libvlc_media_ != IntPtr.Zero) LibVlcAPI.libvlc_media_release(libvlc_media_);

                libvlc_media_ = pMedia;

                // The media must be parsed before the duration can be read. LibVLC gives the
                // duration in milliseconds, so 90500 becomes 90.5 s here.
                LibVlcAPI.libvlc_media_parse(pMedia);
                duration_ = LibVlcAPI.libvlc_media_get_duration(pMedia)/1000.0;
               
                LibVlcAPI.libvlc_media_player_set_media(libvlc_media_player_, pMedia);

                if (onNewVideoFrame != null)
                {
                    uint width = 0, height = 0;
                    // The size is queried before playback starts, when it may not be known yet. On
                    // failure the caller's default size, 480x320 unless given otherwise, is used
                    // instead. Frames are then scaled by LibVLC to whichever size is chosen.
                    if (LibVlcAPI.libvlc_video_get_size(libvlc_media_player_, 0, &width, &height) == 0)
                    {
                        RenderVideoInMemory(libvlc_media_player_, (int)width, (int)height, onNewVideoFrame);
                    }
                    else
                    {
                        RenderVideoInMemory(libvlc_media_player_, dftWidth, dftHeight, onNewVideoFrame);
                    }
                }
                else
                {
                    // Used only when no frame callback is given. Window output and in-memory
                    // output are exclusive for one file.
                    RenderInWindow(wndHandle);
                }
                if (onNewAudioFrame != null)
                {
                    RenderAudioInMemory(libvlc_media_player_, onNewAudioFrame);
                }
                // All renderers are set up before play is called, because LibVLC reads the
                // callbacks and formats when playback begins.
                LibVlcAPI.libvlc_media_player_play(libvlc_media_player_);
                FilePath = filePath;
            }
        }
        
        #endregion

        #region Player Control
       

        public void Pause()
        {
            if (libvlc_media_player_ != IntPtr.Zero) LibVlcAPI.libvlc_media_player_pause(libvlc_media_player_);
        }

        public void Play()
        {
            // The time spent paused is not added on: the next reading starts the count again.
            lastPlayTime = 0;
            if (libvlc_media_player_ != IntPtr.Zero) LibVlcAPI.libvlc_media_player_play(libvlc_media_player_);
        }

        public void Stop()
        {
            if (libvlc_media_player_ != IntPtr.Zero) LibVlcAPI.libvlc_media_player_stop(libvlc_media_player_);
        }

        /// <summary>
        /// The state is read from the current media rather than from the player. Before any file
        /// has been opened, the result is NothingSpecial.
        /// </summary>
        public VlcPlayerState GetState()
        {
            if (libvlc_media_ != IntPtr.Zero)
                return (VlcPlayerState)LibVlcAPI.libvlc_media_get_state(libvlc_media_);
            else
                return VlcPlayerState.NothingSpecial;
        }

        public  bool IsPlaying() 
        {
            return GetState() == VlcPlayerState.Playing;
        }
        #endregion
        #region Audio Execute
        long lastPlayTime = 0;
        long lastPlayTimeGlobal = 0; 
        /// <summary>
        /// Returns the playback position in seconds. LibVLC reports its time in coarse steps, so
        /// while it plays and the reported value stays the same, the milliseconds elapsed since it
        /// was first seen are added on. For example, if 5000 ms is first read at tick 100000 and
        /// 5000 ms is read again at tick 100250, the result is 5250 ms, which is 5.25 s.
        /// </summary>
        public double GetPlayTime()
        {
            var playTime = LibVlcAPI.libvlc_media_player_get_time(libvlc_media_player_);
            // Straight after a seek, the seek target is returned unchanged until LibVLC reports a
            // different time. This keeps the interpolation from adding time elapsed before the
            // seek.
            if (_lastFromTime == playTime)
                return _lastFromTime * 0.001f;
            _lastFromTime = long.MinValue;
            // A reported time of 0 is never extrapolated, so a stopped or unstarted player reads
            // 0.
            if (lastPlayTime == playTime && lastPlayTime != 0 && IsPlaying())
            {
                playTime = playTime + (Environment.TickCount - lastPlayTimeGlobal);
            }
            else
            {
                lastPlayTime = playTime;
                lastPlayTimeGlobal = Environment.TickCount;
            }
            return playTime*0.001f;
        }
        private long _lastFromTime = long.MinValue;
        public void SetPlayTime(double seekTime)
        {
            LibVlcAPI.libvlc_media_player_set_time(libvlc_media_player_, (long)(seekTime * 1000.0));
            // Records the time the player reports right after the seek. GetPlayTime returns that
            // value as-is until the reported time changes.
            _lastFromTime = LibVlcAPI.libvlc_media_player_get_time(libvlc_media_player_);
        }

        public int GetVolume()
        {
            return LibVlcAPI.libvlc_audio_get_volume(libvlc_media_player_);
        }

        public void SetVolume(int volume)
        {
            LibVlcAPI.libvlc_audio_set_volume(libvlc_media_player_, volume);
        }

        public void SetFullScreen(bool istrue)
        {
            LibVlcAPI.libvlc_set_fullscreen(libvlc_media_player_, istrue ? 1 : 0);
        }

        public double Duration()
        {
            return duration_;
        }

        #endregion
        #region Other
        public string Version()
        {
            return LibVlcAPI.libvlc_get_version();
        }
        #endregion

        #endregion

        #region Fields

        private IntPtr libvlc_instance_;

        private IntPtr libvlc_media_player_;

        private IntPtr libvlc_media_;

        private double duration_ ;

        private MemoryVideoFrameRenderer _videoRenderer;

        private MemoryAudioFrameRenderer _audioRenderer;

        #endregion
     
        /// <summary>
        /// A thin layer over unmanaged (HGlobal) memory for buffers that native code writes into. Allocations
        /// are zero-filled, and failures surface as exceptions instead of null pointers.
        /// </summary>
        internal class MemoryHeap
        {
            private const int HEAP_ZERO_MEMORY = 0x00000008;

            [DllImport("kernel32")]
            private static extern int GetProcessHeap();

            [DllImport("kernel32")]
            private static unsafe extern int HeapSize(int hHeap, int flags, void* block);

            public static unsafe void CopyMemory(void* dest, void* src, int size) { Buffer.MemoryCopy(src, dest, size, size); }
            // Methods
            private MemoryHeap() { }


            public static unsafe void* Alloc(int size)
            {
                void* block = (void*)Marshal.AllocHGlobal(size);
                for (int i = 0; i < size; i++) ((byte*)block)[i] = 0;
                if (block == null)
                {
                    throw new OutOfMemoryException();
                }
                return block;
            }

            public static unsafe void Free(void* block)
            {
                Marshal.FreeHGlobal((IntPtr)block);
            }

            public static unsafe void* ReAlloc(void* block, int size)
            {
                // On failure the original block is left as it was, and the caller still owns it.
                void* tmpBlock = (void*)Marshal.ReAllocHGlobal((IntPtr)block, (IntPtr)size);
                if (tmpBlock == null)
                {
                    throw new OutOfMemoryException();
                }
                return tmpBlock;
            }

            public static unsafe int SizeOf(void* block)
            {
                int result = HeapSize(ph, 0, block);
                if (result == -1)
                {
                    throw new InvalidOperationException();
                }
                return result;
            }

            // Fields
            private static int ph { get { return GetProcessHeap(); } }
        }

        internal sealed class MemoryVideoFrameRenderer
        {

            #region Callbacks

            // as the callbacks could be called on a non UI thread, invoke must be called on your UI object.
            private object m_lock = new object();


            /// <summary>
            /// Holds the three callback delegates for as long as this renderer lives. LibVLC keeps
            /// only the raw function pointers, so without these references the delegates could be
            /// collected while native code still calls them.
            /// </summary>
            private List<Delegate> m_callbacks = new List<Delegate>();

            private IntPtr Handle;
            private BitmapFormat m_format;
            private IntPtr pLockCallback;
            private IntPtr pUnlockCallback;
            private IntPtr pDisplayCallback;

            #endregion

            #region Implemented Methods

            private Action<Bitmap> OnNewFrame
            {
                get;
                set;
            }

            private PixelData m_pixelData;

            private GCHandle m_pixelDataPtr = new GCHandle();

            private unsafe void* m_pBuffer = null;
           

            public unsafe MemoryVideoFrameRenderer(IntPtr hMediaPlayer)
            {
                Handle = hMediaPlayer;

                LockEventHandler pLock = new LockEventHandler(OnpLock);
                UnlockEventHandler pUnlock = new UnlockEventHandler(OnpUnlock);
                DisplayEventHandler pDisplay = new DisplayEventHandler(OnpDisplay);

                pLockCallback = Marshal.GetFunctionPointerForDelegate(pLock);
                pUnlockCallback = Marshal.GetFunctionPointerForDelegate(pUnlock);
                pDisplayCallback = Marshal.GetFunctionPointerForDelegate(pDisplay);

                m_callbacks.Add(pLock);
                m_callbacks.Add(pUnlock);
                m_callbacks.Add(pDisplay);
            }

            /// <summary>
            /// Called by LibVLC before each frame is decoded. The opaque argument is the address of
            /// the pinned PixelData passed in SetFormat, so the decoder writes straight into its
            /// heap buffer. The null return is the picture identifier that LibVLC hands back to
            /// unlock and display.
            /// </summary>
            private unsafe void* OnpLock(void* opaque, void** plane)
            {
                lock (m_lock)
                {
                    PixelData* p = (PixelData*)opaque;
                    *plane = (void*)(p->pPixelData); 
                }
		       return (null);
            }

            private unsafe void OnpUnlock(void* opaque, void* picture, void** plane)
            {

            }
            /// <summary>
            /// Called by LibVLC when a frame is due to be shown, possibly on a non-UI thread. The
            /// frame is copied out of the decode buffer into m_pBuffer so the bitmap handed on
            /// stays intact while the next frame is decoded. The lock keeps this copy from
            /// overlapping OnpLock and CurrentFrame.
            /// </summary>
            private unsafe void OnpDisplay(void* opaque, void* picture)
            {
                lock (m_lock)
                {
                    PixelData* p = (PixelData*)opaque;
                       MemoryHeap.CopyMemory(m_pBuffer, p->pPixelData, p->size);
                        if (OnNewFrame != null)
                        {
                            // The bitmap wraps m_pBuffer without copying it and is disposed as
                            // soon as the callback returns. A handler that needs the image later
                            // must clone it before returning.
                            using (var bmps = this.GetBitmap())
                            {
                                OnNewFrame(bmps);
                            }
                        }
                    
                }
            }

            private unsafe Bitmap GetBitmap()
            {
                // Wraps the shared buffer without copying it. The cast to the System.Drawing pixel
                // format relies on this PixelFormat enum having the same numeric values.
                return new Bitmap(m_format.Width, m_format.Height, m_format.Pitch, (System.Drawing.Imaging.PixelFormat)m_format.PixelFormat, (IntPtr)m_pBuffer);
            }


            public void SetCallback(Action<Bitmap> callback)
            {
                OnNewFrame = callback;
            }

            public unsafe void SetFormat(BitmapFormat format)
            {
                m_format = format;
                // The format must be set before the callbacks are installed, and both before
                // playback starts, so that LibVLC decodes into a buffer of exactly this size and
                // pitch.
                LibVlcAPI.libvlc_video_set_format(Handle, m_format.ChromaStr(), m_format.Width, m_format.Height, m_format.Pitch);


                // Both buffers are ImageSize bytes. For RV32 at 480x320 that is 1920 * 320 =
                // 614400 bytes each.
                m_pBuffer = MemoryHeap.Alloc(m_format.ImageSize);
                m_pixelData = new PixelData(m_format.ImageSize);

                // Pinned so its address stays fixed for the whole time LibVLC holds it as the
                // opaque pointer. The GCHandle is never freed here, so the PixelData stays pinned
                // for the life of the process.
                m_pixelDataPtr = GCHandle.Alloc(m_pixelData, GCHandleType.Pinned);
                LibVlcAPI.libvlc_video_set_callbacks(Handle, pLockCallback, pUnlockCallback, pDisplayCallback, m_pixelDataPtr.AddrOfPinnedObject());


            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets the bitmap.
            /// </summary>
            public Bitmap CurrentFrame
            {
                // Returns a bitmap over the same shared buffer that OnpDisplay overwrites with
                // each frame. The caller owns it and must dispose it.
                get
                {
                    lock (m_lock) 
                    {
                        return GetBitmap();
                    }
                }
            }

            #endregion

        }

        /// <summary>
        /// Owns a heap block of size bytes. It is a struct, so every copy points at the same block,
        /// and only one of them may call Dispose.
        /// </summary>
        internal struct PixelData : IDisposable
        {

            public unsafe PixelData(int size)
            {
                this.size = size;
                this.pPixelData = (byte*)MemoryHeap.Alloc(size);
            }

            public unsafe void Dispose()
            {
                MemoryHeap.Free(this.pPixelData);
            }

            public static unsafe bool operator ==(PixelData pd1, PixelData pd2)
            {
                return pd1.size == pd2.size &&
                    pd1.pPixelData == pd2.pPixelData;
            }

            public static bool operator !=(PixelData pd1, PixelData pd2)
            {
                return !(pd1 == pd2);
            }    
            public override unsafe int GetHashCode()
            {
                return size.GetHashCode() ^ pPixelData->GetHashCode();
            }

            public override bool Equals(object obj)
            {
                PixelData pd = (PixelData)obj;
                return this == pd;  
            }

            public unsafe byte* pPixelData;
            public int size;
        }

        [  Serializable]
        
        public class BitmapFormat
        {
            #region Constructors

            /// <summary>
            /// Works out the layout for one frame. For RGB formats there is one plane, whose pitch
            /// is Width * BitsPerPixel / 8 bytes. RV32 at 480 wide gives 1920 bytes per line.
            /// </summary>
            public BitmapFormat(int width, int height, ChromaType chroma)
            {
                Width = width;
                Height = height;
                ChromaType = chroma;
                Planes = 1;
                PlaneSizes = new int[3];
                Init();
                Chroma = ChromaType.ToString();
                if (IsRGB)
                {
                    // Set only for RGB formats. For YUV formats Pitch stays 0, and only Pitches
                    // and Lines describe the layout.
                    Pitch = this.Width * this.BitsPerPixel / 8;
                    this.PlaneSizes[0] = ImageSize = this.Pitch * this.Height;
                    this.Pitches = new int[] { this.Pitch };
                    this.Lines = new int[] { Height };
                }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Gives the LibVLC chroma code as the bytes of the enum name, such as "RV32". This is
            /// why the ChromaType member names must match LibVLC's codes.
            /// </summary>
            public  byte[] ChromaStr ()
            {
                if (string.IsNullOrEmpty(ChromaType.ToString()))
                    return null;
                
                return Encoding.UTF8.GetBytes(ChromaType.ToString());
            }

            private void Init()
            {
                switch (ChromaType)
                {
                    case ChromaType.RV15:
                        this.PixelFormat = PixelFormat.Format16bppRgb555;
                        this.BitsPerPixel = 16;
                        break;
                    case ChromaType.RV16:
                        this.PixelFormat = PixelFormat.Format16bppRgb565;
                        this.BitsPerPixel = 16;
                        break;
                    case ChromaType.RV24:
                        this.PixelFormat = PixelFormat.Format24bppRgb;
                        this.BitsPerPixel = 24;
                        break;
                    case ChromaType.RV32:
                        this.PixelFormat = PixelFormat.Format32bppRgb;
                        this.BitsPerPixel = 32;
                        break;
                    case ChromaType.RGBA:
                        this.PixelFormat = PixelFormat.Format32bppArgb;
                        this.BitsPerPixel = 32;
                        break;
                    case ChromaType.NV12:
                        {
                            BitsPerPixel = 12;
                            Planes = 2;
                            // NV12 at 480x320 has a 153600-byte luma plane and one 76800-byte
                            // interleaved chroma plane, 230400 bytes in all.
                            this.PlaneSizes[0] = Width * Height;
                            this.PlaneSizes[1] = Width * Height / 2;
                            this.Pitches = new int[] { Width, Width };
                            this.Lines = new int[] { Height, Height / 2 };
                            ImageSize = this.PlaneSizes[0] + this.PlaneSizes[1];
                        } break;
                    case ChromaType.YV12:
                    case ChromaType.I420:
                    case ChromaType.J420:
                        {
                            BitsPerPixel = 12;
                            Planes = 3;
                            // 4:2:0 with three planes at 480x320 gives 153600 bytes for Y and
                            // 38400 bytes each for U and V, 230400 bytes in all.
                            this.PlaneSizes[0] = Width * Height;
                            this.PlaneSizes[2] = this.PlaneSizes[1] = Width * Height / 4;
                            this.Pitches = new int[] { Width, Width / 2, Width / 2 };
                            this.Lines = new int[] { Height, Height / 2, Height / 2 };
                            ImageSize = this.PlaneSizes[0] + this.PlaneSizes[1] + this.PlaneSizes[2];
                        } break;
                    case ChromaType.YUY2:
                    case ChromaType.UYVY:
                        {
                            BitsPerPixel = 16;
                            // Packed 4:2:2 uses 2 bytes per pixel in one plane, so 480x320 takes
                            // 307200 bytes.
                            this.PlaneSizes[0] = Width * Height * 2;
                            this.Pitches = new int[] { Width * 2 };
                            this.Lines = new int[] { Height };
                            ImageSize = this.PlaneSizes[0];
                        } break;
                    // Any ChromaType without a case here makes the constructor throw.
                    default:
                        throw new ArgumentException("Unsupported chroma type " + ChromaType.ToString());
                }
            }

            #endregion

            #region Properties

           
            public int Pitch
            {
                get;
                private set;
            }

            public int ImageSize
            {
                get;
                private set;
            }

            public string Chroma
            {
                get;
                private set;
            }

            public PixelFormat PixelFormat
            {
                get;
                private set;
            }

            public int Width
            {
                get;
                private set;
            }

            public int Height
            {
                get;
                private set;
            }

            public int BitsPerPixel
            {
                get;
                private set;
            }

            public bool IsPlanarFormat
            {
                get
                {
                    return ChromaType == ChromaType.I420 || ChromaType == ChromaType.NV12 || ChromaType == ChromaType.YV12
                        || ChromaType == ChromaType.J420;
                }
            }

            public bool IsRGB
            {
                get
                {
                    return ChromaType == ChromaType.RV15 || ChromaType == ChromaType.RV16 || ChromaType == ChromaType.RV24 ||
                        ChromaType == ChromaType.RV32 || ChromaType == ChromaType.RGBA;
                }
            }

            public int Planes { get; private set; }

            public int[] PlaneSizes { get; private set; }

            public int[] Pitches { get; private set; }

            public int[] Lines { get; private set; }

            public ChromaType ChromaType { get; private set; }

            #endregion

        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate void DisplayEventHandler(void* opaque, void* picture);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate void* LockEventHandler(void* opaque, void** plane);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate void UnlockEventHandler(void* opaque, void* picture, void** plane);

        /// <summary>
        /// The last argument is the timestamp LibVLC passes for the sample block. OnPlayAudio
        /// forwards it scaled by 0.001.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate void PlayAudioEventHandler(void* opaque, void* samples, uint count, long miniSeconds);

        internal sealed class MemoryAudioFrameRenderer
        {
            #region Fields

            private IntPtr Handle;
            /// <summary>
            /// Kept in a field so the delegate behind _pCallback cannot be collected while LibVLC
            /// still holds the pointer.
            /// </summary>
            private PlayAudioEventHandler _callback;

            private IntPtr _pCallback;

            #endregion

            #region Constructors

            public unsafe MemoryAudioFrameRenderer(IntPtr hMediaPlayer)
            {
                Handle = hMediaPlayer;
                _callback = new PlayAudioEventHandler(OnPlayAudio);
                _pCallback = Marshal.GetFunctionPointerForDelegate(_callback);
            }

            #endregion

            #region Callbacks

            // as the callbacks could be called on a non UI thread, invoke must be called on your UI object.
            private object m_lock = new object();
            private int sampleSize =2;


            /// <summary>
            /// Called by LibVLC with decoded audio, possibly on a non-UI thread. count is a number
            /// of samples. With the 2-byte format, 1600 samples become a 3200-byte array, which is
            /// 0.1 s of mono audio at 16000 Hz. The timestamp is passed on scaled by 0.001.
            /// </summary>
            private unsafe void OnPlayAudio(void* opaque, void* samples, uint count, long miniSeconds)
            {
                lock (m_lock)
                {
                    var size = (int)count * sampleSize;

                    // A fresh array is made for each call, so the handler may keep it after
                    // returning.
                    var ptr = new byte[size];
                    fixed (byte* pArr = ptr)
                    {
                        MemoryHeap.CopyMemory(pArr, samples, size);
                    }
                    if (OnNewAudioFrame != null)
                    {
                        OnNewAudioFrame(ptr ,miniSeconds * 0.001);
                    }
                }
     
            }
            private TAction<Byte[],double> OnNewAudioFrame
            {
                get;
                set;
            }

            public double TimeSeconds
            {
                get;
                set;
            }
            #endregion

            public void SetFormat(AudioFormat format, uint rate, uint channels)
            {

              // sampleSize must match the format given to LibVLC here, or OnPlayAudio copies the
              // wrong number of bytes.
              sampleSize = format.SizeOfSample;
              LibVlcAPI.libvlc_audio_set_format(Handle, format.ChromaStr(), rate, channels);
              // Only the play callback is installed. Pause, resume, flush, drain and volume are
              // left unset.
              LibVlcAPI.libvlc_audio_set_callbacks(Handle, _pCallback, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }


            public void SetCallback(TAction<Byte[],double> onPlayAudioFrame)
            {
                OnNewAudioFrame = onPlayAudioFrame;
            }
        }
        
        [Serializable]
        public class AudioFormat
        {
            #region Constructors

            /// <summary>
            /// The sample size is 2 bytes for S16N and 4 bytes for FL32. It must match the format
            /// string sent to LibVLC.
            /// </summary>
            public AudioFormat(AudioFormatType type = AudioFormatType.S16N)
            {
                _type = type;
                if (type == AudioFormatType.FL32)
                    SizeOfSample = 4;
            }

            #endregion
            #region Methods

            public byte[] ChromaStr()
            {
                // Any type other than S16N is sent as FL32.
                var str = _type == AudioFormatType.S16N ? "S16N" : "FL32";
                return Encoding.ASCII.GetBytes(str);
            }

            #endregion
            private AudioFormatType _type;

            public int SizeOfSample = 2;
        }

        internal  enum  AudioFormatType
        {   
            S16N=0,
            FL32=1
        }

        /// <summary>
        /// Specifies the format for the media player in memory renderer.
        /// </summary>
        public enum ChromaType
        {
            /// <summary>
            /// 15bit color format
            /// </summary>
            RV15,

            /// <summary>
            /// 16bit color format
            /// </summary>
            RV16,

            /// <summary>
            /// 24bit color format
            /// </summary>
            RV24,

            /// <summary>
            /// 32bit color format
            /// </summary>
            RV32,
            RGBA,
            /// <summary>
            /// 12bit YUV 4:2:0 planar. V before U.
            /// </summary>
            YV12,

            /// <summary>
            /// 12bit YUV 4:2:0 planar. U before V.
            /// </summary>
            I420,

            /// <summary>
            /// 12bit YUV 4:2:0 planer. Interleaved UV components.
            /// </summary>
            NV12,

            /// <summary>
            /// 16bit packed YUV 4:2:2 format. Y0 Cb Y1 Cr.
            /// </summary>
            YUY2,

            /// <summary>
            /// 16bit packed YUV 4:2:2 format. Cb Y0 Cr Y1
            /// </summary>
            UYVY,
            /// <summary>
            /// 4:2:0 planar laid out like I420. It is handled by the same case in
            /// BitmapFormat.Init.
            /// </summary>
            J420
        }

        /// <summary>
        /// Pixel formats with the same values as System.Drawing.Imaging.PixelFormat.
        /// </summary>
        public enum PixelFormat
        {
            /// <summary>
            /// The pixel format is not specified.
            /// </summary>
            DontCare = 0x0000,
            /// <summary>
            /// The pixel format is undefined.
            /// </summary>
            Undefined = DontCare,
            Max = 0x000F,


            // The pixel format contains indexed colors.
            //
            // This flag indicates that the pixel format contains indexed
            // color data rather than ARGB data.
            Indexed = 0x00010000,

            // The pixel format contains GDI colors.
            //
            // This flag indicates that the pixel format contains GDI colors.
            // An example of this format is Format16bppRgb555
            Gdi = 0x00020000,

            // The format contains alpha values.
            //
            // This flag indicates that the pixel format contains alpha values.
            // For example, Format32bppArgb contains this flag but
            // Format32bppRgb does not.
            Alpha = 0x00040000,


            // The pixel format has premultiplied alpha.
            //
            // This flag indicates that the pixel format represents
            // premultiplied alpha.  For example, Format32bppPArgb contains
            // this flag but Format32bppArgb does not.
            PAlpha = 0x00080000,

            // The pixel format extends into the extended color space.
            Extended = 0x00100000,

            // Specifies the pixel format is 16 bits per pixel; 5 bits each
            // are used for the red, green, and blue components. The remaining
            // bit is not used.
            Format16bppRgb555 = (5 | (16 << 8) | Gdi),

            /// <summary>
            /// Specifies the pixel format is 16 bits per pixel. 5 bits are used for red, 6 for
            /// green and 5 for blue.
            /// </summary>
            Format16bppRgb565 = (6 | (16 << 8) | Gdi),

            // Specifies the pixel format is 24 bits per pixel; 8 bits each
            // are used for the red, green, and blue components.
            Format24bppRgb = (8 | (24 << 8) | Gdi),

            // Specifies the pixel format is 32 bits per pixel; 8 bits each
            // are used for the red, green, and blue components. The
            // remaining 8 bits are not used.
            Format32bppRgb = (9 | (32 << 8) | Gdi),
            /// <summary>
            /// Format1bppIndexed
            /// </summary>
            Format1bppIndexed = (1 | (1 << 8) | Indexed | Gdi),

            /// <summary>
            /// Format4bppIndexed
            /// </summary>
            Format4bppIndexed = (2 | (4 << 8) | Indexed | Gdi),

            /// <summary>
            /// Format8bppIndexed
            /// </summary>
            Format8bppIndexed = (3 | (8 << 8) | Indexed | Gdi),



            // Specifies the pixel format is 16 bits per pixel; 1 bit is used
            // for the alpha component value, and 5 bits each are used for
            // the red, green, and blue component values.
            Format16bppArgb1555 = (7 | (16 << 8) | (Alpha | Gdi)),

            // Specifies the pixel format is 32 bits per pixel; 8 bits each
            // are used for the alpha, red, green, and blue components. The red, 
            // green, and blue components are premultiplied according
            // to the alpha component.
            Format32bppPArgb = (11 | (32 << 8) |
                          (Alpha | PAlpha | Gdi)),

            /// <summary>
            /// Indexes a 16 bits per pixel grayscale
            /// </summary>
            Format16bppGrayScale = (4 | (16 << 8) | Extended),

            /// <summary>
            /// Indexes a 48 bits per pixel format
            /// </summary>
            Format48bppRgb = (12 | (48 << 8) | Extended),

            /// <summary>
            /// Indexes a 64 bits per pixel premultiplied
            ///  </summary>
            Format64bppPArgb = (14 | (64 << 8) | (Alpha | PAlpha | Extended)),

            /// <summary>
            /// Specifies that format is the canonical format. Pixel formats of 32
            /// bits per pixel or 64 bits per pixel can have this attribute.
            /// The Format32bppArgb or Format64bppArgb enumeration values are
            /// examples of canonical pixel formats.
            /// </summary>
            Canonical = 0x00200000  ,
            /// <summary>
            /// Specifies the pixel format is 32 bits per pixel with alpha
            ///  </summary>
            Format32bppArgb = (10 | (32 << 8) | (Alpha | Canonical | Gdi)),
            Format64bppArgb = (13 | (64 << 8) | (Alpha | Canonical | Extended)),

        }


    }
}
