/*
 * Registers Windows file associations under HKEY_CLASSES_ROOT. BindFileExts first creates a
 * "zmtFiles" class whose icon is logo-big.ico beside the executable and whose open command runs
 * the executable with the file path. It then points each listed video extension at that class. A
 * failure for one extension is swallowed, but a failure while creating the class propagates before
 * any extension is bound.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Reflection;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// 安装辅助类，如：绑定文件关联等
    /// </summary>
    public class InstallHelper
    {
        /// <summary>
        /// 程序执行路径
        /// </summary>
        string _exePath;
        /// <summary>
        /// 图标路径
        /// </summary>
        string _icoPath;

        public InstallHelper()
        {
            // The executable path is taken from the assembly that contains FrmMain.
            _exePath = typeof(FrmMain).Assembly.Location;
            FileInfo exeFile = new FileInfo(_exePath);
            _icoPath = Path.Combine(exeFile.Directory.FullName,@"icons\logo-big.ico");
        }

        /// <summary>
        /// 绑定视频格式
        /// </summary>
        public void BindFileExts()
        {
            // The class is created first so that the extensions point at a key that already
            // exists.
            CreateZMTFileBinding();
            BindFileExt(".mp4");
            BindFileExt(".avi");
            BindFileExt(".flv");
            BindFileExt(".f4v");
            BindFileExt(".mpeg");
            BindFileExt(".mpg");
            BindFileExt(".mkv");
            BindFileExt(".mov");
            BindFileExt(".ts");
            BindFileExt(".m2ts");
            BindFileExt(".m2t");
        }
        /// <summary>
        /// 创建字幕通打开视频位置
        /// </summary>
        private void CreateZMTFileBinding()
        {
            RegistryKey root = Registry.ClassesRoot;
            root = root.CreateSubKey("zmtFiles");
            RegistryKey icoKey = root.CreateSubKey("DefaultIcon");
            icoKey.SetValue("", _icoPath);

            root = root.CreateSubKey(@"shell\open\command");
            // Quoting both the executable and %1 keeps paths with spaces as single arguments.
            root.SetValue("", "\"" + _exePath + "\" \"%1\"");

            icoKey.Close();
            root.Close();
        }

        private void BindFileExt(string extName)
        {
            try
            {
                RegistryKey root = Registry.ClassesRoot;
                root = root.CreateSubKey(extName);
                // Overwrites the extension's default value, replacing any existing association.
                root.SetValue("", "zmtFiles");
                root.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
