/*
 * Runs a producer/consumer job. One task calls EnumerateItems, which feeds items through
 * EnqueueItem into a shared queue. Meanwhile ThreadsCount worker tasks, five by default, dequeue
 * items and call ProcessItem on each. Workers poll the queue and stop once enumeration has
 * finished and the queue is empty. RunJob blocks until every task has ended.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AzureStorageManager.ViewModels
{
    abstract class MultiplyThreadJobViewModel<T> : BatchJobViewModel where T: class
    {
        Queue<T> itemQueue = new Queue<T>();

        protected bool EnableBatch;
        private bool isQueueCompleted = false;
        private long _completedCount = 0;

        public MultiplyThreadJobViewModel()
        {
            this.ThreadsCount = 5;
        }

        public int ThreadsCount { get; set; }

        protected override void RunJob()
        {
            List<Task> tasks = new List<Task>();
            var taskEnum = Task.Run(() => this.EnumerateProc());
            tasks.Add(taskEnum);
            for (int i = 0; i < this.ThreadsCount; i++)
            {
                var taskProcess = Task.Run(() => this.ProcessProc());
                tasks.Add(taskProcess);
            }
            // WaitAll blocks the calling thread and rethrows any task's exception wrapped in an
            // AggregateException.
            Task.WaitAll(tasks.ToArray());
        }

        protected abstract void EnumerateItems();

        protected virtual void ProcessItem(T item)
        {
        }

        protected virtual bool IsSameBlock(T item)
        {
            return false;
        }

        protected virtual void ProcessItems(List<T> items)
        {
        }

        protected void EnqueueItem(T item)
        {
            lock (this.itemQueue)
            {
                this.itemQueue.Enqueue(item);
                // The total grows while enumeration runs, so progress can read 3 of 10 and later 3
                // of 25.
                this.TotalItemCount++;
            }
        }

        private void EnumerateProc()
        {
            // Set however enumeration ends, so the workers drain the queue and stop; an exception
            // from EnumerateItems then fails the job through Task.WaitAll in RunJob.
            try
            {
                this.EnumerateItems();
            }
            finally
            {
                this.isQueueCompleted = true;
            }
        }

        private void ProcessProc()
        {
            // A worker exits only when enumeration is done and the queue is empty, so items queued
            // at the last moment are still taken. These unlocked Count reads are only hints; the
            // locked recheck below decides.
            while (this.isQueueCompleted == false || this.itemQueue.Count != 0)
            {
                if (this.itemQueue.Count == 0)
                {
                    // While enumeration is still running, an empty queue costs each worker a
                    // one-second sleep before it looks again.
                    Thread.Sleep(1000);
                    continue;
                }

                // T is constrained to class so that null can mean nothing was dequeued; items
                // enqueued as null are skipped and never counted as completed.
                T item = null;
                lock (this.itemQueue)
                {
                    // Another worker may have emptied the queue between the unlocked check and
                    // taking the lock; item then stays null and the loop goes round again.
                    if (this.itemQueue.Count > 0)
                    {
                        item = this.itemQueue.Dequeue();
                    }
                }
                if (item != null)
                {
                    this.ProcessItem(item);
                    // Several workers finish at once, so the count is raised atomically and the
                    // value it was raised to is published.
                    this.CompletedItemCount = Interlocked.Increment(ref this._completedCount);
                }
            }
        }
    }
}
