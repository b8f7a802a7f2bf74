namespace CALBEREL.Atlas.Log.TraceListenerExtensions
{
    /// <summary>
    /// Default records caller member, file and line; Custom leaves it to the caller to fill in the
    /// data.
    /// </summary>
    public enum ATLogActivityType
    {
        /// <summary>
        /// Trace will be done in web ui and will be logged with method name, file and line.
        /// </summary>
        Default,
        /// <summary>
        /// Trace will only be done in web ui, data must be adjustede by caller.
        /// </summary>
        Custom
    }
}
