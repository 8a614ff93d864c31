/*
 * Pools reusable recognition and translation sessions, with one static pool for each session and
 * factory type pair. Get removes the oldest pooled session, or asks the factory for a new one when
 * the pool is empty. Put appends a session back, and Clear resets the pooled recognition sessions
 * and empties the list. The factories choose the concrete session class from engine codes in
 * AccountSession and report how many threads each engine allows.
 */
using Weldania.Video.Subtitles.SubRecog;
using Weldania.Video.Subtitles.WinFormUI;
using System.Collections.Generic;

namespace Weldania.Video.Subtitles
{
    /// <summary>
    /// Instance is static per closed generic type, so SpeechRecogTaskSessionCache.Instance is the
    /// base pool instance typed as TaskSessionCache, not the subclass.
    /// </summary>
    public class TaskSessionCache<TTaskSession, TTaskSessionFactory>
        where TTaskSessionFactory : ITaskSessionFactory<TTaskSession>, new()
    {
        /// <summary>
        /// Session 缓存
        /// </summary>
        public static TaskSessionCache<TTaskSession, TTaskSessionFactory> Instance = new TaskSessionCache<TTaskSession, TTaskSessionFactory>();
        /// <summary>
        /// A single lock guards every access to the list.
        /// </summary>
        private object SyncRoot = new object();
        private List<TTaskSession> _cache = new List<TTaskSession>();
        /// <summary>
        /// The factory is created once per pool, but CreateSession reads the engine setting on each
        /// call, so pooled sessions keep the engine they were created with.
        /// </summary>
        private TTaskSessionFactory _factory = new TTaskSessionFactory();

        /// <summary>
        /// Read on every access, so it follows the current engine setting.
        /// </summary>
        public int MaxThreadCount { get { return _factory.GetMaxThreadCount(); } }
        public TTaskSession Get()
        {
            lock (SyncRoot)
            {
                // Get never blocks. When the pool is empty it creates a new session, so the number
                // of sessions grows with concurrent callers, not with MaxThreadCount.
                if (_cache.Count == 0) _cache.Add(_factory.CreateSession());

                // Sessions leave from the front and Put adds at the end, so they are reused oldest
                // first.
                var session = _cache[0];
                _cache.RemoveAt(0);
                return session;
            }
        }

        public void Put(TTaskSession session)
        {
            // A null session is ignored; a session put twice is stored twice.
            if (session != null)
            {
                lock (SyncRoot)
                {
                    _cache.Add(session);
                }
            }
        }

        public void Clear()
        {
            lock (SyncRoot)
            {
                foreach (var item in _cache)
                {
                    // Each item is treated as ISubRecogTaskSession and its Clear is called before
                    // the list is emptied.
                    var session = item as ISubRecogTaskSession;
                    session.Clear();
                }
                _cache.Clear();
            }
        }
    }

    /// <summary>
    /// 识别Session
    /// </summary>
    public class SpeechRecogTaskSessionFactory : ITaskSessionFactory<ISubRecogTaskSession>
    {
        /// <summary>
        /// "BD", "YZS", "MS" and "GO" each have their own session class. "ZYZD", "ZD", "XF" and any
        /// unmatched code all produce the same class as the default.
        /// </summary>
        public ISubRecogTaskSession CreateSession()
        {
            if (AccountSession.SpeechRecogEngine == "ZYZD")
            {
                return new XunfeiRecogSession();
            }
            else if (AccountSession.SpeechRecogEngine == "ZD")
            {
                return new XunfeiRecogSession();
            }
            else if(AccountSession.SpeechRecogEngine == "BD")
            {
                return new BaiduSession();
            }
            else if (AccountSession.SpeechRecogEngine == "XF")
            {
                return new XunfeiRecogSession();
            }
            else if (AccountSession.SpeechRecogEngine == "YZS")
            {
                return new YunZiShengRecogSession();
            }
            else if (AccountSession.SpeechRecogEngine == "MS")
            {
                return new MicrosoftSpeechSession();
            }
            else if (AccountSession.SpeechRecogEngine == "GO")
            {
                return new GoogleSpeechSession();
            }
            return new XunfeiRecogSession();
        }

        /// <summary>
        /// "XF" allows 1 thread; "MS" and every other code allow 4.
        /// </summary>
        public int GetMaxThreadCount()
        {
            if (AccountSession.SpeechRecogEngine == "MS")
            {
                return 4;
            }
            return AccountSession.SpeechRecogEngine == "XF" ? 1 : 4;
        }
    }

    public class SpeechBDRecogTaskSessionFactory : ITaskSessionFactory<ISubRecogTaskSession>
    {
        /// <summary>
        /// Candidate pool always creates the same session class, whatever the engine setting.
        /// </summary>
        public ISubRecogTaskSession CreateSession()
        {
            return new BaiduSession();
        }

        public int GetMaxThreadCount()
        {
            return 4;
        }
    }
    /// <summary>
    /// 识别后备选用
    /// </summary>
    public class CandidateSpeechRecogTaskSessionCache : TaskSessionCache<ISubRecogTaskSession, SpeechBDRecogTaskSessionFactory>
    {
    }
    /// <summary>
    /// 识别Session
    /// </summary>
    public class SpeechRecogTaskSessionCache: TaskSessionCache<ISubRecogTaskSession, SpeechRecogTaskSessionFactory>
    {
    }


    /// <summary>
    /// 翻译Session
    /// </summary>
    public class TranslateTaskSessionFactory : ITaskSessionFactory<ITranslateTaskSession>
    {
        /// <summary>
        /// An unmatched translation engine code falls back to the same class as "ZD".
        /// </summary>
        public ITranslateTaskSession CreateSession()
        {
            if (AccountSession.TranslateEngine == "ZY")
            {
                return new ZYTranslateSession();
            }
            else if (AccountSession.TranslateEngine == "ZD")
            {
                return new ZiDongSession();
            }
            else if (AccountSession.TranslateEngine == "YD")
            {
                return new YDTranslateSession();
            }
            return new ZiDongSession();
        }

        /// <summary>
        /// Translation is always limited to one thread.
        /// </summary>
        public int GetMaxThreadCount()
        {
            return 1;
        }
    }

    public class TranslateTaskSessionCache : TaskSessionCache<ITranslateTaskSession, TranslateTaskSessionFactory>
    {
    }
}
