/*
 * Runs posted actions one at a time on a dedicated named thread, ordered by due time in
 * milliseconds from a stopwatch started with the handler. Posting inserts into a time-sorted list
 * and pulses it, and the worker waits on that list until the head item is due, then runs it.
 * sendAction blocks its caller by waiting on the item itself, which the worker pulses once the
 * item has run. shutdown and loop exit also pulse leftover items so such waiters are released.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// when is the due time in the owning handler's stopwatch milliseconds; postItem overwrites the
    /// zero set here.
    /// </summary>
    class TaskItem
    {
        public Action action0 { get; set; }
        public long when { get; set; }

        public TaskItem(Action action)
        {
            when = 0;
            action0 = action;
        }
    }

    public class Handler
    {
        private static ILog log = LogManager.GetLogger(typeof(Handler).Name);

        private List<TaskItem> mTaskQueue;
        private Thread mWorkThread = null;
        private string mName = null;
        private Stopwatch mStopWatch = null;
        /// <summary>
        /// Cleared only by the action that shutdown queues, so the loop ends right after that
        /// action runs.
        /// </summary>
        private bool mRunning = true;

        public Handler(string name)
        {
            mTaskQueue = new List<TaskItem>();
            mName = name;
            mStopWatch = Stopwatch.StartNew();
            mWorkThread = new Thread(() =>
            {
                loop();
            });
            mWorkThread.Name = mName;
            mWorkThread.Start();
        }

        /// <summary>
        /// Drops all queued work and wakes sendAction callers whose actions will now never run. It
        /// then queues the stop flag and joins the worker, so calling it on the worker thread
        /// itself would never return.
        /// </summary>
        public void shutdown()
        {
            List<TaskItem> cleared;
            lock (mTaskQueue) {
                cleared = new List<TaskItem>(mTaskQueue);
                mTaskQueue.Clear();
            }
            pulseItems(cleared);
            postAction(() =>
            {
                mRunning = false;
            });
            mWorkThread.Join();/* -> will block UI screen */
            mWorkThread = null;
        }

        /// <summary>
        /// Returns null whenever it waited, whether woken by a post, by the timeout or spuriously,
        /// and loop then simply asks again. Monitor.Wait releases the lock, so posters can insert
        /// in the meantime.
        /// </summary>
        private TaskItem getNextMessage()
        {
            TaskItem taskItem = null;

            try {
                lock (mTaskQueue) {
                    if (mTaskQueue.Count > 0) {
                        taskItem = mTaskQueue.ElementAt(0);
                        if (taskItem.when > mStopWatch.ElapsedMilliseconds) {
                            // E.g. if the head is due at 5200 ms and 5000 ms have elapsed, this
                            // waits up to 200 ms or until a new post pulses the list.
                            Monitor.Wait(mTaskQueue, (int)(taskItem.when - mStopWatch.ElapsedMilliseconds));
                            return null;
                        }
                        mTaskQueue.RemoveAt(0);
                        return taskItem;
                    }else{
                        Monitor.Wait(mTaskQueue);
                        return null;
                    }
                }
            }catch (Exception e) {
                log.Warn("Loop Thread[" + mName + "] with", e);
            }
            return null;
        }

        private void loop()
        {
            log.Info("Loop Thread[" + mName + "] start, managed thread id: " + mWorkThread.ManagedThreadId);
            while (mRunning) {
                TaskItem taskItem = getNextMessage();
                if (taskItem == null) {
                    continue;
                }
                // The item lock pairs with sendAction, which holds it until its Wait; the Pulse
                // wakes that caller once the action has run or thrown.
                lock (taskItem) {
                    if (taskItem.action0 != null) {
                        try {
                            taskItem.action0();
                        } catch (Exception e) {
                            log.Warn("Loop Thread[" + mName + "]Exception occurs when running item:" + e.StackTrace);
                        }
                    }
                    Monitor.Pulse(taskItem);
                }
            }
            // Items left after the loop stops are not run, only pulsed, so blocked senders return.
            List<TaskItem> remaining;
            lock (mTaskQueue) {
                remaining = new List<TaskItem>(mTaskQueue);
            }
            pulseItems(remaining);
            log.Warn("Loop Thread[" + mName + "] exit");
        }


        private void postItem(TaskItem message, long delay)
        {
            lock (mTaskQueue) {
                // Immediate items are dated one second in the past, so they sort ahead of delayed
                // items, e.g. at 5000 ms an immediate item gets 4000 and a 200 ms delay gets 5200.
                // Because the scan stops at the first strictly later item, items with equal times
                // stay in posting order.
                message.when = Math.Max(0, mStopWatch.ElapsedMilliseconds - 1000);
                if (delay > 0) {
                    message.when = mStopWatch.ElapsedMilliseconds + delay;
                }

                int i = 0;
                for (; i < mTaskQueue.Count; i++) {
                    if (mTaskQueue[i].when > message.when) {
                        break;
                    }
                }
                mTaskQueue.Insert(i, message);
                Monitor.Pulse(mTaskQueue);
            }
        }

        public void postAction(Action action)
        {
            TaskItem task = new TaskItem(action);
            postItem(task, 0);
        }

        public void postActionDelay(Action action, long delay)
        {
            TaskItem task = new TaskItem(action);
            postItem(task, delay);
        }

        /// <summary>
        /// Uses delegate equality, so it matches only queued delegates equal to the given one by
        /// target and method.
        /// </summary>
        public bool hasAction(Action action)
        {
            lock (mTaskQueue) {
                return mTaskQueue.FindIndex(x => x.action0 == action) >= 0;
            }
        }

        public void removeAction(Action action)
        {
            lock (mTaskQueue) {
                mTaskQueue.RemoveAll(x => x.action0 == action);
            }
        }

        public void sendAction(Action action)
        {
            // Runs the action inline on the worker thread, since waiting there for its own item
            // would never end.
            if (Thread.CurrentThread == mWorkThread) {
                action?.Invoke();
                return;
            }
            TaskItem task = new TaskItem(action);
            // Locking the item before posting ensures the worker cannot pulse it before this
            // thread reaches Wait. Once the loop has stopped, the method returns without running
            // the action.
            lock (task) {
                lock (mTaskQueue) {
                    if (!mRunning) {
                        return;
                    }
                    postItem(task, 0);
                }
                Monitor.Wait(task);
            }
        }

        private static void pulseItems(List<TaskItem> items)
        {
            foreach (TaskItem item in items) {
                lock (item) {
                    Monitor.Pulse(item);
                }
            }
        }
    }

}
