using System;
using System.Threading;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.Serialize
{
    /// <summary>
    /// Runs a function on a background thread and hands its result to OnComplete, or the exception
    /// it threw to OnException. The callbacks run on that thread.
    /// </summary>
    public class AsyncInvoke<T>
    {
        private Func<T> _func;
        private TAction<T> _onComplete;
        private TAction<Exception> _onException;

        public AsyncInvoke(Func<T> func)
        {
            _func = func;
        }

        public AsyncInvoke<T> OnComplete(TAction<T> onComplete)
        {
            _onComplete = onComplete;
            return this;
        }

        public AsyncInvoke<T> OnException(TAction<Exception> onException)
        {
            _onException = onException;
            return this;
        }

        public void AsyncRun()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Run()
        {
            T result;
            try
            {
                result = _func();
            }
            catch (Exception ex)
            {
                if (_onException != null) _onException(ex);
                return;
            }
            if (_onComplete != null) _onComplete(result);
        }
    }
}
