/*
 * Caches skin bitmaps by name in one shared static list, loading an image on first request from
 * the folder named by StyleName. FindImage and GetImage both go through FindOrCreate, which scans
 * the list with Find. On a miss it stores whatever LoadImage returns, including null, so a missing
 * file is not looked up again. Every public method holds the SyncRoot lock while it touches the
 * list.
 */
using Weldania.Image;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Weldania.Video.Subtitles.WinFormUI.Skin
{
    public class SkinLoader
    {
        private static object SyncRoot = new object();
        public static string StyleName = "Cyan";

        public delegate T FuncCreate<T>(string name);
        private class Item<T>
        {
            public string Name { get; set; }
            public T Content { get; set; }
        }


        public static Bitmap FindImage(string imgName)
        {
            lock (SyncRoot)
            {
                return FindOrCreate(Images, imgName, LoadImage);
            }
        }

        public static void AddImage(string imgName, Bitmap bmp)
        {
            lock (SyncRoot)
            {
                // No duplicate check is made here. Find returns the first entry with a given name,
                // so adding a name that is already cached leaves the earlier image in use.
                Images.Add(new Item<Bitmap>()
                {
                    Name = imgName,
                    Content = bmp,
                });
            }
        }

        public static Bitmap GetImage(string imgName)
        {
            lock (SyncRoot)
            {
                Bitmap bmp = FindOrCreate(Images, imgName, LoadImage);
                // Returns a clone, so the caller may dispose it without affecting the cached
                // bitmap that FindImage hands out directly.
                return bmp == null ? null : bmp.Clone() as Bitmap;
            }
        }


        private static List<Item<Bitmap>> Images = new List<Item<Bitmap>>();

        private static Bitmap LoadImage(string name)
        {
            // The path is relative, so File.Exists resolves it against the process's current
            // directory. The cache key leaves out StyleName, so images cached earlier keep their
            // old style after StyleName changes.
            string filePath = @"Skin/" + StyleName + "/" + name;
            if (!File.Exists(filePath))
                return null;
            using (ImageArgb32 img = new ImageArgb32(filePath))
            {
                return img.ToBitmap();
            }
        }

        private static T FindOrCreate<T>(List<Item<T>> list, string name, FuncCreate<T> funcCreate)
        {
            var em = Find(list, name);
            if (em == null && funcCreate != null)
            {
                var content = funcCreate(name);
                em = new Item<T>()
                {
                    Name = name,
                    Content = content
                };
                list.Add(em);
                return em.Content;
            }
            return em == null ? default(T) : em.Content;
        }


        private static Item<T> Find<T>(List<Item<T>> list, string name)
        {
            foreach (var em in list)
            {
                if (em.Name == name)
                    return em;
            }
            return null;
        }
    }
}
