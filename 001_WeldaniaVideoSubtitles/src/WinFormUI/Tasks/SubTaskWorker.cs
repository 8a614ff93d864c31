/*
 * A small thread pool over a shared list of TaskAction objects. The constructor creates the
 * threads and Start launches them. Each thread repeatedly claims the first task that is neither
 * dispatched nor finished, runs it and marks it finished, sleeping a second when there is nothing
 * to claim. Tasks are never removed, so the count methods cover every task added since
 * construction, and all list access goes through SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Weldania.Video.Subtitles.WinFormUI.Tasks
{
   public class SubTaskWorker
    {
        List<TaskAction> SubTasks { get; set; }
        List<Thread> Threads { get; set; }

        /// <summary>
        /// 是否停止
        /// </summary>
        public bool Stopped { get; set; }

        /// <summary>
        /// 线程锁
        /// </summary>
        public object SyncRoot = new Object();

        /// <summary>
        /// 构建子任务线程工人
        /// </summary>
        /// <param name="threads">线程数量</param>
        public SubTaskWorker(int threads=3)
        {
            Threads = new List<Thread>();
            SubTasks = new List<TaskAction>();

            // Threads are only created here and nothing runs until Start; a count of 0 gives a
            // pool that never runs its tasks.
            for (int i = 0; i < threads; ++i)
            {
                var th = new Thread(Run);
                Threads.Add(th);
            }
        }


        /// <summary>
        /// 添加一条子任务
        /// </summary>
        /// <param name="task"></param>
        public void Add(TaskAction task)
        {
            lock (SyncRoot)
            {
                // Null tasks are ignored; tasks may be added before or after Start.
                if (task != null)
                {
                    SubTasks.Add(task);
                }
            }
        }


        /// <summary>
        /// 开启所有工人
        /// </summary>
        public void Start()
        {
            foreach (var th in Threads)
            {
                th.Start();
            }
        }


        /// <summary>
        /// 停止线程
        /// </summary>
        public void Stop()
        {
            // Each thread is aborted in turn; any exception from Abort is swallowed so the
            // remaining threads are still tried.
            foreach (var th in Threads)
            {
                try
                {
                    th.Abort();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 获取子任务数量
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            int count = 0;
            lock (SyncRoot)
            {
                count = SubTasks.Count();
            }
            return count;
        }


        /// <summary>
        /// 获取未完成任务数
        /// </summary>
        /// <returns></returns>
        public int GetUnfinishedCount()
        {
            // Dispatched tasks that are still running count as unfinished, which the recognition
            // tasks' throttles and final waits rely on.
            int count = 0;
            lock (SyncRoot)
            {
                foreach (var task in SubTasks)
                {
                    if (!task.Finished)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 获取完成任务数
        /// </summary>
        /// <returns></returns>
        public int GetFinishedCount()
        {
            int count = 0;
            
            lock (SyncRoot)
            {
                foreach (var task in SubTasks)
                {
                    if (task.Finished)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        //工人执行方法
        private void Run()
        {
            while (true)
            {
                TaskAction task = null;
                lock (SyncRoot)
                {
                    // Dispatched is set under the lock, so two threads never claim the same task.
                    foreach (var t in SubTasks)
                    {
                        if (!t.Dispatched && !t.Finished)
                        {
                            task = t;
                            t.Dispatched = true;
                            break;
                        }
                    }
                }

                // Checked once per loop after claiming; a thread busy in task.Run sees it only
                // after that task returns.
                if (Stopped)
                {
                    break;
                }

                if (task == null)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    try
                    {
                        task.Run();
                        // Finished is set only when Run returns without throwing; an exception is
                        // written to the console and the thread moves on.
                        task.Finished = true;
                    }
                    catch(Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
        }
    }
}
