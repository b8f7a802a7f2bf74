using System;


namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Subscribers re-read logging settings when this event is raised.
    /// </summary>
    public interface IATLoggingSupportChangedEvent
    {
        /// <summary>
        /// Event which is fired after logging data was changed (e.g. via Atlas Log Manager or from host).
        /// </summary>
        event EventHandler LogDataChanged;
    }
}
