/*
 * Declares the subject side of observation. Observers attach and detach, and callbacks are
 * registered for attach and detach, for any change and, in the generic form, for a single
 * property, a collection property or a batch of properties. The Raise methods push property,
 * multi-property and collection events in. The generic interface adds only handler registration
 * typed by TPropertySource. Handler and observer are both IATSmartDisposable.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;

namespace CALBEREL.Atlas.Model
{
    public interface IATObservableHandler : IATSmartDisposable
    {
        #region Properties

        bool IsWeak { get;  }

        #endregion 

        #region Methods

        void Attach(IATObservableObserver a_observer);
        void Detach(IATObservableObserver a_observer);

        /// <summary>
        /// The callback receives this handler, the observer and a Boolean, and a_weakHandler is
        /// optional and nullable.
        /// </summary>
        void RegisterAttachDetachHandler(Action<IATObservableHandler, IATObservableObserver, Boolean> a_handler, bool? a_weakHandler = null);
        void RegisterAnyChangeHandler(Action a_handler);
        void RegisterAnyChangeHandler(Action<object> a_handler);
        void RegisterAnyChangeHandler(Action<object, object> a_handler);
        void RaisePropertyEvent(object a_source, PropertyChangedEventArgs a_args);
        void RaisePropertiesEvent(object a_source, PropertiesChangedEventArgs a_args);
        void RaiseCollectionEvent<T>(object a_source, ATPropertyInfo a_property, object a_collection, T a_args) where T : EventArgs;

        List<ATPropertyInfo> GetObservedProperties();

        #endregion
    }

    public interface IATObservableHandler<TPropertySource> :  IATObservableHandler
    {
        #region Methods

        void RegisterPropertyHandler(ATPropertyInfo a_property, Action<TPropertySource, PropertyChangedEventArgs> a_handler);
        void RegisterCollectionHandler(ATPropertyInfo a_property, Action<TPropertySource, object, PropertiesChangedEventArgs> a_propertyHandler, Action<TPropertySource, object, NotifyCollectionChangedEventArgs> a_collectionHandler);

        void RegisterPropertiesHandler(Action<TPropertySource, PropertiesChangedEventArgs> a_handler);

        #endregion
    }
}
