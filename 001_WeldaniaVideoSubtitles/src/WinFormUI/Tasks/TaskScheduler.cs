/*
 * Fixed pool of background threads that pull TaskAction items from one shared list. Under
 * SyncRoot, each thread claims the first action that is neither dispatched nor finished, runs it
 * and marks it finished. Finished actions stay in the list, and the finished and unfinished counts
 * are computed from it. Stop asks the running actions to stop and then aborts the threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
    public class TaskScheduler
    {
        public object SyncRoot = new object();

        List<TaskAction> SubTasks { get; set; }

        List<Thread> Threads { get; set; }
        List<TaskAction> _currentActions = new List<TaskAction>();
        public bool Stopped { get; set; }

        /// <summary>
        /// The threads are created but not started; Start must be called, and only once, because a
        /// Thread cannot be started twice.
        /// </summary>
        public TaskScheduler(int threads=3)
        {
            Threads = new List<Thread>();
            SubTasks = new List<TaskAction>();
            for (int i = 0; i < threads; i++)
            {
                Thread thread = new Thread(Run);
                thread.IsBackground = true;
                Threads.Add(thread);
            }
        }

        /// <summary>
        /// Null is ignored. Actions may be added before or after Start, and an idle thread picks
        /// them up within about a second.
        /// </summary>
        public void Add(TaskAction task)
        {
            lock (SyncRoot)
            {
                if (task != null)
                    SubTasks.Add(task);
            }
        }

        public void Start()
        {
            foreach (var thread in Threads)
            {
                thread.Start();
            }
        }

        public void Stop()
        {
            lock (SyncRoot)
            {
                foreach (var action in _currentActions)
                {
                    action.Stop();
                }
            }
            foreach (var thread in Threads)
            {
                try
                {
                    thread.Abort();
                }
                catch
                {

                }
            }
        }

        public int GetCount()
        {
            int count = 0;
            lock (SyncRoot)
            {
                count = SubTasks.Count;
            }
            return count;
        }

        /// <summary>
        /// Running actions count as unfinished, and so do actions whose Run threw, because Finished
        /// is set only after Run returns.
        /// </summary>
        public int GetUnfinishedCount()
        {
            int count = 0;
            lock (SyncRoot)
            {
                foreach (var task in SubTasks)
                {
                    if (!task.Finished)
                    {
                        count ++;
                    }
                }
            }
            return count;
        }

        public int GetFinishedCount()
        {
            int count = 0;
            lock (SyncRoot)
            {
                foreach (var task in SubTasks)
                {
                    if (task.Finished)
                    {
                        count ++;
                    }
                }
            }
            return count;
        }

        void Run()
        {
            while (true)
            {
                TaskAction action = null;
                lock (SyncRoot)
                {
                    foreach (var task in SubTasks)
                    {
                        if (!task.Dispatched && !task.Finished)
                        {
                            action = task;
                            task.Dispatched = true;
                            break;
                        }
                    }
                }

                // Checked on every pass, including idle ones, so setting Stopped ends each thread
                // within about one sleep interval.
                if (this.Stopped)
                    return;

                if (action == null)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                try
                {
                    lock (SyncRoot)
                    {
                        // Registered before Run so that Stop can reach an action mid-run; the
                        // finally block removes it whether Run returns or throws.
                        _currentActions.Add(action);
                    }
                    action.Run();
                    action.Finished = true;
                }
                catch (Exception e)
                {
                    // The exception is written to the console. The action stays Dispatched but not
                    // Finished, so no thread picks it up again.
                    System.Console.WriteLine(e);
                }
                finally
                {
                    lock (SyncRoot)
                    {
                        _currentActions.Remove(action);
                    }
                }
            }
        }
    }
}
