/*
 * Contract for queuing plain actions, async functions or result-returning async functions as
 * tasks, with flags telling callers which enqueue forms an implementation supports.
 */
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.TPL
{
    public interface IATTPLQueue
    {
        Task EnqueueAction(Action a_action);
        Task EnqueueFunc(Func<Task> a_action);
        Task<TResult> EnqueueFunc2<TResult>(Func<Task<TResult>> a_action);

        TaskStatus Status { get; }
        bool IsEnqueueActionSupported { get; }
        bool IsEnqueueFuncSupported { get; }
        bool IsEnqueueFunc2Supported { get; }
    }
}
