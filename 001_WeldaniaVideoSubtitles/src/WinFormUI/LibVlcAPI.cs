using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// The libvlc 3.0 functions VlcPlayer calls (cdecl). On Linux the exe's config maps "libvlc"
    /// to libvlc.so.5.
    /// </summary>
    internal static class LibVlcAPI
    {
        /// <summary>
        /// No extension, so the runtime resolves the platform's file name for "libvlc".
        /// </summary>
        private const string Lib = "libvlc";

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "libvlc_new")]
        private static extern IntPtr libvlc_new(int argc, string[] argv);

        /// <summary>
        /// argc is taken from the array itself, so the count and the strings always agree; a null
        /// array throws here.
        /// </summary>
        public static IntPtr libvlc_new(string[] args)
        {
            return libvlc_new(args.Length, args);
        }

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "libvlc_get_version")]
        private static extern IntPtr get_version();

        public static string libvlc_get_version()
        {
            // The version pointer is copied into a managed string and is not freed here.
            return Marshal.PtrToStringAnsi(get_version());
        }

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "libvlc_media_new_path")]
        private static extern IntPtr media_new_path(IntPtr instance, string path);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "libvlc_media_new_location")]
        private static extern IntPtr media_new_location(IntPtr instance, string mrl);

        /// <summary>
        /// The player passes online videos (http://...) here too: libvlc 3 takes those as locations.
        /// </summary>
        public static IntPtr libvlc_media_new_path(IntPtr instance, string path)
        {
            return path.Contains("://") ? media_new_location(instance, path) : media_new_path(instance, path);
        }

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_release(IntPtr media);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_parse(IntPtr media);

        /// <summary>
        /// Milliseconds; -1 when unknown.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libvlc_media_get_duration(IntPtr media);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_media_get_state(IntPtr media);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr libvlc_media_player_new(IntPtr instance);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_media(IntPtr player, IntPtr media);

        /// <summary>
        /// 0 when playback started, -1 on error.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_media_player_play(IntPtr player);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_pause(IntPtr player);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_stop(IntPtr player);

        /// <summary>
        /// Milliseconds, like set_time.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern long libvlc_media_player_get_time(IntPtr player);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_media_player_set_time(IntPtr player, long time);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "libvlc_media_player_set_hwnd")]
        private static extern void set_hwnd(IntPtr player, IntPtr drawable);

        /// <summary>
        /// The handle arrives as int and is widened to an IntPtr.
        /// </summary>
        public static void libvlc_media_player_set_hwnd(IntPtr player, int wndHandle)
        {
            set_hwnd(player, new IntPtr(wndHandle));
        }

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_set_fullscreen(IntPtr player, int fullscreen);

        /// <summary>
        /// Percent: 0 is mute, 100 is 0 dB.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_audio_get_volume(IntPtr player);

        /// <summary>
        /// 0 when the volume was set, -1 when it is out of range.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern int libvlc_audio_set_volume(IntPtr player, int volume);

        /// <summary>
        /// num is the video track index, 0 for the first; width and height are written through the
        /// pointers. Returns 0, or -1 when that track does not exist.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int libvlc_video_get_size(IntPtr player, uint num, uint* width, uint* height);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "libvlc_video_set_format")]
        private static extern void video_set_format(IntPtr player, string chroma, int width, int height, int pitch);

        /// <summary>
        /// The chroma bytes are passed on as a NUL-terminated string.
        /// </summary>
        public static void libvlc_video_set_format(IntPtr player, byte[] chroma, int width, int height, int pitch)
        {
            // A four-character chroma such as RV32; ASCII turns any non-ASCII byte into '?'. Pitch
            // is bytes per row, e.g. 640 pixels in RV32 gives 2560.
            video_set_format(player, Encoding.ASCII.GetString(chroma), width, height, pitch);
        }

        /// <summary>
        /// These are native function pointers; a delegate behind one must stay referenced for as
        /// long as the player may call it, or the garbage collector can free it first.
        /// </summary>
        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_video_set_callbacks(IntPtr player, IntPtr lockCb, IntPtr unlockCb,
            IntPtr displayCb, IntPtr opaque);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, EntryPoint = "libvlc_audio_set_format")]
        private static extern void audio_set_format(IntPtr player, string format, uint rate, uint channels);

        public static void libvlc_audio_set_format(IntPtr player, byte[] format, uint rate, uint channels)
        {
            // Same conversion as the chroma: four ASCII characters such as S16N; rate in Hz, e.g.
            // 44100, and channels, e.g. 2.
            audio_set_format(player, Encoding.ASCII.GetString(format), rate, channels);
        }

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void libvlc_audio_set_callbacks(IntPtr player, IntPtr play, IntPtr pause,
            IntPtr resume, IntPtr flush, IntPtr drain, IntPtr opaque);
    }
}
