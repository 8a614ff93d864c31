/*
 * Runs external programs through Command objects and relays status text to optional stdout and
 * stderr callbacks. While a program runs, its Command is listed in Cmds, guarded by SyncRoot, so
 * Clear on another thread can dispose the commands and start an empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Weldania.Video.Subtitles.WinFormUI
{
    internal class CmdHelper
    {

        public Action<string> OnReceiveStdOut { get; set; }
        public Action<string> OnReceiveStdError { get; set; }

        private void SendError(string errorMsg)
        {
            if (OnReceiveStdError != null)
            {
                OnReceiveStdError(errorMsg);
            }
        }
        public void SendOutput(string msg)
        {
            if (OnReceiveStdOut != null)
            {
                OnReceiveStdOut(msg);
            }
        }

        /// <summary>
        /// Lock shared by ExecuteCmd and Clear; each read or change of Cmds here happens under it.
        /// </summary>
        internal object SyncRoot = new object();
        internal List<Command> Cmds = new List<Command>();

        internal void ExecuteCmd(string programName, string arguments,
           Action<StringDictionary> onEnvironment,
           Action<string> onMsg)
        {
            // Blocks until cmd.ExecuteCmd returns; the command is listed in Cmds only for that
            // span and is disposed when the using block ends.
            using (Command cmd = new Command())
            {
                lock (SyncRoot)
                {
                    Cmds.Add(cmd);
                }

                SendOutput("执行指令: " + programName + " " + arguments);
                cmd.ExecuteCmd(programName, arguments, onMsg, onEnvironment,false);
               
                lock (SyncRoot)
                {
                    Cmds.Remove(cmd);
                }
            }
        }


        public void Clear()
        {
            SendOutput("清理资源");
            lock (SyncRoot)
            {
                foreach (Command cmd in Cmds)
                {
                    cmd.Dispose();
                }
                Cmds = new List<Command>();
            }

        }
    }
}
