/*
 * An InvalidOperationException with a fixed message that carries the unfinished Task it refers to.
 */
using System;
using System.Threading.Tasks;

namespace Evlavel
{
    public class TaskNotCompleteException : InvalidOperationException
    {
        public TaskNotCompleteException(Task task)
            : base("Task has not yet finished running")
        {
            Task = task;
        }

        public Task Task { get; }
    }
}
