/*
 * Runs asynchronous operations one at a time. A call made while idle starts its operation at once,
 * calls made meanwhile are queued, and when the running operation completes a pool task drains the
 * queue in order. The working flag and the queue change only under the queue lock, so only one
 * drain runs at a time and working turns false only once the queue is seen empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evlavel
{
    public class TaskSequence
    {
        private bool working;

        public bool Working => working;

        private class Item
        {
            public TaskCompletionSource<object> tsc;
            public Func<Task> Task { get; set; }
        }

        private readonly Queue<Item> queue = new Queue<Item>();

        /// <summary>
        /// The first call's task is returned directly, so its exceptions reach the caller; a queued
        /// call's task fails with its operation's exception.
        /// </summary>
        public Task DoInSequence(Func<Task> task)
        {
            lock (queue)
            {
                if (working)
                {
                    var item = new Item
                    {
                        Task = task,
                        tsc = new TaskCompletionSource<object>(),
                    };
                    queue.Enqueue(item);
                    return item.tsc.Task;
                }
                working = true;
            }

            Task operationTask;
            try
            {
                // A synchronous throw from the delegate becomes a faulted task, so the draining
                // continuation still runs and working is cleared.
                operationTask = task();
            }
            catch (Exception e)
            {
                operationTask = Task.FromException(e);
            }
#pragma warning disable 4014
            // The continuation runs whether the first operation succeeds or fails, so a failure
            // does not stall queued items.
            operationTask.ContinueWith(t =>
            {
                Task.Run(async () =>
                {
                    while (true)
                    {
                        Item queueItem;
                        lock (queue)
                        {
                            if (queue.Any())
                                queueItem = queue.Dequeue();
                            else
                            {
                                // working is cleared under the same lock as the empty check, so a
                                // concurrent DoInSequence call either enqueues before this check
                                // or starts afresh after it.
                                working = false;
                                return;
                            }
                        }
                        try
                        {
                            // Each queued item is awaited before the next one starts, and its
                            // completion source reports success or the exception, including a
                            // synchronous throw.
                            await queueItem.Task();
                            queueItem.tsc.SetResult(null);
                        }
                        catch (Exception e)
                        {
                            queueItem.tsc.SetException(e);
                        }
                    }
                });
            });
#pragma warning restore 4014

            return operationTask;
        }
    }
}
