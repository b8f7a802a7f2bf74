/*
 * Declares a PropertiesChanged event carrying PropertiesChangedEventArgs through the
 * EventHandler<T> pattern.
 */
using System;

namespace CALBEREL.Atlas.Model
{
    public interface INotifyPropertiesChanged
    {
        #region Events
          
        event EventHandler<PropertiesChangedEventArgs> PropertiesChanged;

        #endregion 
    }
}
