/*
 * Callback receiving a delegate's result when it finishes, or its error.
 */
namespace CALBEREL.Atlas
{
    using System;

    public interface IATAsyncLowPrioEventCallback
    {
        void OnEventFinished(Delegate a_delegate, Object a_result);
        void OnEventError(Delegate a_delegate, Exception a_error);
    }
}
