namespace CALBEREL.Atlas
{
    /// <summary>
    /// Delegate, if the method passed is analyzed by the work scheduler
    /// </summary>
    /// <param name="state">State object, which has been passed at creation of this work request</param>
    /// <param name="requestEnqueueTime">Time when enqueueing the work request</param>
    public delegate void ATWorkRequestDelegate(object state, System.DateTime requestEnqueueTime);

    /// <summary>
    /// Delegate for async method invocation in low-priority thread pool
    /// </summary>
    public delegate void ATThreadPoolDelegate();
}
