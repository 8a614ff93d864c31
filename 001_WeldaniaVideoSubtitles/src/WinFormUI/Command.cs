using System;
using System.Collections.Specialized;
using System.Diagnostics;

namespace Weldania.Video.Subtitles.WinFormUI
{
    /// <summary>
    /// Runs one program and waits for it to end, handing each line it prints (standard output and
    /// error) to onMsg. Dispose ends the program if it still runs.
    /// </summary>
    internal class Command : IDisposable
    {
        private Process _process;

        /// <summary>
        /// onEnvironment may change the environment variables before the program starts.
        /// </summary>
        public void ExecuteCmd(string programName, string arguments, Action<string> onMsg,
            Action<StringDictionary> onEnvironment, bool showWindow)
        {
            var psi = new ProcessStartInfo(programName, arguments);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = !showWindow;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            if (onEnvironment != null) onEnvironment(psi.EnvironmentVariables);
            DataReceivedEventHandler onLine = (s, e) =>
            {
                if (e.Data != null && onMsg != null) onMsg(e.Data);
            };
            _process = new Process();
            _process.StartInfo = psi;
            _process.OutputDataReceived += onLine;
            _process.ErrorDataReceived += onLine;
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            _process.WaitForExit();
        }

        public void Dispose()
        {
            var p = _process;
            if (p == null) return;
            try
            {
                if (!p.HasExited) p.Kill();
            }
            catch (InvalidOperationException) { }
            p.Dispose();
        }
    }
}
