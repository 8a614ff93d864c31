/*
 * Appends text to log.txt, a relative path and so resolved against the current working directory,
 * with writes serialized by a static lock. Save(string) prefixes each entry with the short time.
 * Save(Exception) and SaveDiagnosticsInfo build multi-line text whose last AppendLine already ends
 * the entry.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Weldania.Video.Subtitles.WinFormUI
{
    class Log
    {
        /// <summary>
        /// Shared lock that keeps concurrent Save calls from interleaving in the file.
        /// </summary>
        internal static object SyncRoot = new object();
        /// <summary>
        /// 保存文件位置
        /// </summary>
        internal static string LogFileName = "log.txt";

        /// <summary>
        /// 保存日志
        /// 请加入 需要加入 System.Environment.NewLine 换行
        /// </summary>
        /// <param name="txt"></param>
        internal static void Save(string txt,bool appendNewLine = false)
        {
            // Null text is ignored instead of writing an empty entry.
            if (txt == null)
                return;
            lock (SyncRoot)
            {
                DateTime now = DateTime.Now;
                // AppendAllText creates the file if it is missing; I/O errors propagate to the
                // caller.
                File.AppendAllText(LogFileName, now.ToShortTimeString() + ": " + txt+ (appendNewLine?Environment.NewLine:""));
            }
        }

        /// <summary>
        /// ex must not be null; the full date is written again inside the text, after Save's short
        /// time.
        /// </summary>
        internal static void Save(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DateTime.Now.ToString());
            if (ex.Message!=null)
                sb.AppendLine(ex.Message);
            if (ex.StackTrace != null)
                sb.AppendLine(ex.StackTrace);
            Save(sb.ToString());
        }

        internal static void SaveDiagnosticsInfo()
        {
            Process proc = Process.GetCurrentProcess();
            Assembly mp = Assembly.GetExecutingAssembly();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("软件启动: "+DateTime.Now.ToString());
            sb.AppendLine("操作系统: " + System.Environment.OSVersion);
            sb.AppendLine("处理器数量: " + System.Environment.ProcessorCount);

            sb.AppendLine("程序集: "+mp.GetName().ToString() );
            sb.AppendLine("CPU兼容性: " + mp.GetName().ProcessorArchitecture.ToString());
            sb.AppendLine("版本兼容性: " + mp.GetName().VersionCompatibility);

            sb.AppendLine(".Net运行时: " + System.Environment.Version);
            // Integer division rounds down to whole megabytes: 157,286,400 bytes gives 150MB.
            sb.AppendLine("物理内存占用: " + proc.WorkingSet64/1024/1024 + "MB");
            sb.AppendLine("虚拟内存占用: " + proc.VirtualMemorySize64/1024/1024 + "MB");

            Save(sb.ToString());
        }
    }
}
