/*
 * Declares a separate CollectionChangedEx event using the standard
 * NotifyCollectionChangedEventHandler delegate.
 */
using System.Collections.Specialized;

namespace CALBEREL.Atlas.Model
{
    public interface INotifyCollectionChangedEx
    {
        #region Events

        event NotifyCollectionChangedEventHandler CollectionChangedEx;

        #endregion
    }
}
