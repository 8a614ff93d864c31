using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Weldania.Video.Subtitles.WinFormUI.Properties
{
    /// <summary>
    /// The program's pictures, read by name. Their artwork is not in the source, so each name gives
    /// a transparent placeholder about the size it is drawn at, made once and then shared.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Keyed by property name, so each property has its own bitmap, even where two share a
        /// size.
        /// </summary>
        static readonly Dictionary<string, Bitmap> Cache = new Dictionary<string, Bitmap>();

        /// <summary>
        /// CallerMemberName fills name with the calling property, e.g. "icon_play" from icon_play;
        /// an explicit name must not be null, or the dictionary lookup throws.
        /// </summary>
        static Bitmap Blank(int width, int height, [CallerMemberName] string name = null)
        {
            // Dictionary is not safe for concurrent writes, so lookup and insert happen under one
            // lock.
            lock (Cache)
            {
                Bitmap bmp;
                // Made on first use and then shared: the size of that first call wins, and every
                // later read gets the same instance, so no caller may dispose it or draw on it
                // without affecting all others. A new Bitmap is 32bppArgb with every pixel
                // transparent.
                if (!Cache.TryGetValue(name, out bmp)) Cache[name] = bmp = new Bitmap(width, height);
                return bmp;
            }
        }

        internal static Bitmap btnAddImage => Blank(8, 5);
        internal static Bitmap btnSubImage => Blank(8, 5);
        internal static Bitmap iconAdd => Blank(12, 12);
        /// <summary>
        /// The _Dark variants are separate entries, so distinct bitmaps of the same size.
        /// </summary>
        internal static Bitmap iconAdd_Dark => Blank(12, 12);
        internal static Bitmap iconSubDetail => Blank(16, 16);
        internal static Bitmap iconSubStyle_Accept => Blank(10, 10);
        internal static Bitmap iconSubStyle_Add => Blank(12, 12);
        internal static Bitmap iconSubStyle_Delete => Blank(10, 10);
        internal static Bitmap iconSubStyle_Edit => Blank(10, 10);
        internal static Bitmap iconSubStyle_EditItem => Blank(14, 14);
        internal static Bitmap iconTaskWork_Accept_Dark => Blank(12, 12);
        internal static Bitmap iconTaskWork_Dark => Blank(32, 32);
        internal static Bitmap iconTaskWork_Edit_Dark => Blank(12, 12);
        internal static Bitmap iconTaskWork_Merge_Dark => Blank(12, 12);
        internal static Bitmap iconTaskWork_Reject_Dark => Blank(12, 12);
        internal static Bitmap iconTaskWork_Review_Dark => Blank(12, 12);
        internal static Bitmap iconTaskWork_Setting_Dark => Blank(12, 12);
        internal static Bitmap iconZoomIn => Blank(16, 16);
        internal static Bitmap iconZoomOut => Blank(16, 16);
        /// <summary>
        /// The one wide placeholder, 16:9 at 320 by 180.
        /// </summary>
        internal static Bitmap icon_AudioFile => Blank(320, 180);
        internal static Bitmap icon_allinone => Blank(32, 32);
        internal static Bitmap icon_bg_active => Blank(80, 70);
        internal static Bitmap icon_clear => Blank(16, 16);
        internal static Bitmap icon_clipHere => Blank(32, 32);
        internal static Bitmap icon_deleteClip => Blank(10, 10);
        internal static Bitmap icon_enter => Blank(16, 16);
        internal static Bitmap icon_export_txt => Blank(32, 32);
        internal static Bitmap icon_export_video => Blank(32, 32);
        internal static Bitmap icon_import_sub => Blank(32, 32);
        internal static Bitmap icon_next => Blank(16, 16);
        internal static Bitmap icon_openFile => Blank(64, 64);
        internal static Bitmap icon_pause => Blank(24, 24);
        /// <summary>
        /// icon_pause and icon_pause48, like the play pair, are two different bitmaps.
        /// </summary>
        internal static Bitmap icon_pause48 => Blank(48, 48);
        internal static Bitmap icon_play => Blank(24, 24);
        internal static Bitmap icon_play48 => Blank(48, 48);
        internal static Bitmap icon_playClip => Blank(14, 14);
        internal static Bitmap icon_prev => Blank(16, 16);
        internal static Bitmap icon_recogCurrentFrame => Blank(32, 32);
        internal static Bitmap icon_recog_headerAndTail => Blank(32, 32);
        internal static Bitmap icon_recog_speek => Blank(32, 32);
        internal static Bitmap icon_recog_text => Blank(32, 32);
        internal static Bitmap icon_save => Blank(32, 32);
        internal static Bitmap icon_segHeadAndTail => Blank(32, 32);
        internal static Bitmap icon_segTail => Blank(32, 32);
        internal static Bitmap icon_share => Blank(32, 32);
        internal static Bitmap icon_split_by_audio => Blank(32, 32);
        internal static Bitmap icon_split_by_video => Blank(32, 32);
        internal static Bitmap icon_sub_by_tap => Blank(32, 32);
        internal static Bitmap icon_timer => Blank(16, 16);
        internal static Bitmap icon_translate => Blank(32, 32);
        internal static Bitmap icon_volume => Blank(24, 24);
        internal static Bitmap subtitle_merge => Blank(10, 10);
        internal static Bitmap vlBuy => Blank(40, 24);
        internal static Bitmap vlBuyActive => Blank(40, 24);
        internal static Bitmap vlInfo => Blank(24, 24);
        internal static Bitmap vlInfoActive => Blank(24, 24);
        internal static Bitmap vlLink => Blank(24, 24);
        internal static Bitmap vlLinkActive => Blank(24, 24);
        internal static Bitmap vlMap => Blank(24, 24);
        internal static Bitmap vlMapActive => Blank(24, 24);
        internal static Bitmap vlShoppingCart => Blank(24, 24);
        internal static Bitmap vlShoppingCartActive => Blank(24, 24);
        internal static Bitmap vlWiki => Blank(24, 24);
        internal static Bitmap vlWikiActive => Blank(24, 24);
    }
}
