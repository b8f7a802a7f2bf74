/*
 * Forwards change notifications from an observable collection to a set of observable handlers.
 * Each class first resolves the collection. It is either the source object itself or the value of
 * a property read from the source, and it must implement INotifyCollectionChanged. OnChanged is
 * then subscribed to the collection event and, when the collection offers one, to its
 * multi-property or single-property change event. Each notification goes to the public handlers,
 * through the dispatcher when one is given, and then directly to the private handler. The strong
 * class holds the source and collection by direct reference and uses plain event subscription. The
 * weak class holds them through WeakReference and registers through ATWeakEventManager.
 * SmartDispose removes the subscriptions once, after the base cleanup actions have run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// The collection's events reference this observer and this observer references the collection
    /// and source, so both stay linked until SmartDispose unsubscribes.
    /// </summary>
    public class ATStrongObservableCollectionObserverImpl : ATObservableObserver
    {
        /// <summary>
        /// Iterated on every notification, and each entry receives RaiseCollectionEvent with the
        /// same source, property, collection and arguments.
        /// </summary>
        private readonly IReadOnlyList<IATObservableHandler> m_publicHandler;
        /// <summary>
        /// Optional; when null only the public handlers are notified.
        /// </summary>
        private readonly IATObservableHandler m_privateHandler;
        /// <summary>
        /// Null when the source object itself is the collection, so handlers then receive a null
        /// source and the collection as a_collection.
        /// </summary>
        private readonly object m_source;
        private readonly Object m_collection;
        private readonly ATPropertyInfo m_property;
        /// <summary>
        /// Optional callback that is handed a closure running the public handlers; when null those
        /// handlers run inline on the thread that raised the event.
        /// </summary>
        private readonly Action<Action> m_dispatcher;

        /// <summary>
        /// 0 while subscribed, set to 1 by the first SmartDispose; later calls see 1 and return
        /// without doing anything.
        /// </summary>
        private Int32 m_detached;

        public ATStrongObservableCollectionObserverImpl(Object a_source, ATPropertyInfo a_property, IATObservableHandler a_privateHandler,
            IReadOnlyList<IATObservableHandler> a_publicHandler, Action<Action> a_dispatcher = null)
        {
            if (a_source == null)
            {
                throw new ArgumentNullException("a_source");
            }

            // With an empty property the source is the collection; otherwise the collection is
            // read from the property by reflection on a_source. Example: a property Items on an
            // order object makes the collection the value of order.Items at this moment, and that
            // instance stays observed even if Items is later reassigned.
            Object collection = a_source;
            if (a_property.IsEmpty == false)
            {
                collection = a_property.Info.GetValue(a_source);
                if (collection == null)
                {
                    throw new ArgumentNullException(String.Format("Property {0} is empty", a_property));
                }
            }
            else if (collection == null)
            {
                throw new ArgumentNullException(String.Format("Collection is empty"));
            }

            // Collection-changed support is mandatory; the property-change events subscribed
            // further down are optional.
            INotifyCollectionChanged notify = collection as INotifyCollectionChanged;
            if (notify == null)
            {
                throw new InvalidCastException(String.Format("Class {0} does not implement INotifyCollectionChanged", collection.GetType()));
            }

            // The source is kept only in property mode, where handlers need both the owner and the
            // collection.
            if (a_property.IsEmpty == false)
            {
                m_source = a_source;
            }
            else
            {
                m_source = null;
            }
            m_collection = collection;
            m_property = a_property;
            m_privateHandler = a_privateHandler;
            m_publicHandler = a_publicHandler;
            m_dispatcher = a_dispatcher;

            // Only one collection event is hooked. The extended event takes precedence when the
            // collection implements it, and the plain CollectionChanged event is used otherwise.
            INotifyCollectionChangedEx notifyEx = m_collection as INotifyCollectionChangedEx;
            if (notifyEx != null)
            {
                notifyEx.CollectionChangedEx += this.OnChanged;
            }
            else
            {
                notify.CollectionChanged += this.OnChanged;
            }

            // PropertiesChanged takes precedence over PropertyChanged, and a collection with
            // neither is still accepted.
            INotifyPropertiesChanged propsChanged = m_collection as INotifyPropertiesChanged;
            if (propsChanged != null)
            {
                propsChanged.PropertiesChanged += this.OnChanged;
            }
            else
            {
                var norifyProps = m_collection as System.ComponentModel.INotifyPropertyChanged;
                if (norifyProps != null)
                {
                    norifyProps.PropertyChanged += this.OnChanged;
                }
            }
        }

        /// <summary>
        /// One method serves all subscribed events, and e is passed through as EventArgs, so
        /// handlers receive whatever arguments the firing event supplied.
        /// </summary>
        private void OnChanged(Object sender, EventArgs e)
        {
            // The private handler below runs after the dispatcher call returns. Whether it runs
            // before or after the public handlers therefore depends on whether the dispatcher
            // executes the closure immediately.
            if (m_dispatcher != null)
            {
                m_dispatcher(() =>
                {
                    m_publicHandler.ForEach(x => x.RaiseCollectionEvent(m_source, m_property, m_collection, e));
                });
            }
            else
            {
                m_publicHandler.ForEach(x => x.RaiseCollectionEvent(m_source, m_property, m_collection, e));
            }

            if (m_privateHandler != null)
            {
                // call in same thread
                m_privateHandler.RaiseCollectionEvent(m_source, m_property, m_collection, e);
            }
        }

        public override Boolean IsWeak => false;

        /// <summary>
        /// The body runs at most once, because the compare-exchange lets only the first caller
        /// past, even when several threads call at the same time.
        /// </summary>
        public override void SmartDispose()
        {
            if (Interlocked.CompareExchange(ref m_detached, 1, 0) != 0)
            {
                return;
            }

            // Cleanup actions registered with AddCleanUpAction run before the event subscriptions
            // are removed.
            base.SmartDispose();

            if (m_collection == null)
            {
                return;
            }

            // The same interface tests as in the constructor run on the same instance, so they
            // select exactly the events that were subscribed and the cast in the else branch
            // matches.
            INotifyCollectionChangedEx notifyEx = m_collection as INotifyCollectionChangedEx;
            if (notifyEx != null)
            {
                notifyEx.CollectionChangedEx -= this.OnChanged;
            }
            else
            {
                ((INotifyCollectionChanged)m_collection).CollectionChanged -= this.OnChanged;
            }

            INotifyPropertiesChanged propsChanged = m_collection as INotifyPropertiesChanged;
            if (propsChanged != null)
            {
                propsChanged.PropertiesChanged -= this.OnChanged;
            }
            else
            {
                var norifyProps = m_collection as System.ComponentModel.INotifyPropertyChanged;
                if (norifyProps != null)
                {
                    norifyProps.PropertyChanged -= this.OnChanged;
                }
            }
        }

        /// <summary>
        /// Returns null when the source object itself is the collection.
        /// </summary>
        public override object GetSource()
        {
            return m_source;
        }
    }

    /// <summary>
    /// The weak references let the source and the collection be garbage collected while this
    /// observer is still registered; OnChanged then stops forwarding.
    /// </summary>
    public class ATWeakObservableCollectionObserverImpl : ATObservableObserver
    {
        private readonly IReadOnlyList<IATObservableHandler> m_publicHandler;
        private readonly IATObservableHandler m_privateHandler;
        /// <summary>
        /// Null when the source is the collection; otherwise read back through GetSource and may
        /// yield null after collection.
        /// </summary>
        private readonly WeakReference m_source;
        private readonly WeakReference m_collection;
        private readonly ATPropertyInfo m_property;
        private readonly Action<Action> m_dispatcher;
        /// <summary>
        /// Manager type returned by the collection-event registration, passed to every
        /// RemoveHandler call in SmartDispose.
        /// </summary>
        private readonly ATWeakEventManagerServices.ManagerType m_eventManager;

        private Int32 m_detached;

        public ATWeakObservableCollectionObserverImpl(Object a_source, ATPropertyInfo a_property, IATObservableHandler a_privateHandler,
            IReadOnlyList<IATObservableHandler> a_publicHandler, Action<Action> a_dispatcher = null)
        {
            // With an empty property, a null source is rejected by the else branch below, since
            // collection then starts out as that null source.
            Object collection = a_source;
            if (a_property.IsEmpty == false)
            {
                collection = a_property.Info.GetValue(a_source);
                if (collection == null)
                {
                    throw new ArgumentNullException(String.Format("Property {0} is empty", a_property));
                }
            }
            else if (collection == null)
            {
                throw new ArgumentNullException(String.Format("Collection is empty"));
            }

            INotifyCollectionChanged notify = collection as INotifyCollectionChanged;
            if (notify == null)
            {
                throw new InvalidCastException(String.Format("Class {0} does not implement INotifyCollectionChanged", collection.GetType()));
            }

            if (a_property.IsEmpty == false)
            {
                m_source = new WeakReference(a_source);
            }
            else
            {
                m_source = null;
            }
            m_collection = new WeakReference(collection);
            m_property = a_property;
            m_privateHandler = a_privateHandler;
            m_publicHandler = a_publicHandler;
            m_dispatcher = a_dispatcher;

            // The strong local collection is used for registration because m_collection now holds
            // the object only weakly.
            INotifyCollectionChangedEx notifyEx = collection as INotifyCollectionChangedEx;
            if (notifyEx != null)
            {
                // The registration returns the manager type, which is kept so that removal can use
                // the same value.
                m_eventManager = ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.AddHandler(notifyEx, "CollectionChangedEx", this.OnChanged, ATWeakEventManagerServices.ManagerType.AutoForUIThread);
            }
            else
            {
                m_eventManager = ATWeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(notify, "CollectionChanged", this.OnChanged, ATWeakEventManagerServices.ManagerType.AutoForUIThread);
            }

            INotifyPropertiesChanged propsChanged = collection as INotifyPropertiesChanged;
            if (propsChanged != null)
            {
                ATWeakEventManager<INotifyPropertiesChanged, PropertiesChangedEventArgs>.AddHandler(propsChanged, "PropertiesChanged", this.OnChanged, ATWeakEventManagerServices.ManagerType.AutoForUIThread);
            }
            else
            {
                var notifyProps = collection as System.ComponentModel.INotifyPropertyChanged;
                if (notifyProps != null)
                {
                    ATWeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(notifyProps, "PropertyChanged", this.OnChanged, ATWeakEventManagerServices.ManagerType.AutoForUIThread);
                }
            }
        }

        /// <summary>
        /// Both targets are copied into locals, which keeps them reachable for the whole call,
        /// including the closure handed to the dispatcher.
        /// </summary>
        private void OnChanged(Object sender, EventArgs e)
        {
            Object source = GetSource();
            Object collection = GetCollection();
            // A collected collection drops the notification, and so does a collected source in
            // property mode; in collection-only mode a null source is expected.
            if (collection == null)
            {
                return;
            }
            if (source == null && m_property.IsEmpty == false)
            {
                return;
            }

            if (m_dispatcher != null)
            {
                m_dispatcher(() =>
                {
                    m_publicHandler.ForEach(x => x.RaiseCollectionEvent(source, m_property, collection, e));
                });
            }
            else
            {
                m_publicHandler.ForEach(x => x.RaiseCollectionEvent(source, m_property, collection, e));
            }

            if (m_privateHandler != null)
            {
                // call in same thread
                m_privateHandler.RaiseCollectionEvent(source, m_property, collection, e);
            }
        }

        /// <summary>
        /// Returns null once the collection has been garbage collected.
        /// </summary>
        private Object GetCollection()
        {
            if (m_collection == null)
            {
                return null;
            }

            return m_collection.Target;
        }

        public override object GetSource()
        {
            if (m_source == null)
            {
                return null;
            }

            return m_source.Target;
        }

        public override Boolean IsWeak => true;

        /// <summary>
        /// Runs once per observer through the compare-exchange; if the collection is already gone,
        /// no RemoveHandler call is made.
        /// </summary>
        public override void SmartDispose()
        {
            if (Interlocked.CompareExchange(ref m_detached, 1, 0) != 0)
            {
                return;
            }

            base.SmartDispose();

            Object collection = GetCollection();
            if (collection != null)
            {
                // The interface checks mirror the constructor, so each removal names the same
                // event and event-args types that were used to add the handler.
                INotifyCollectionChangedEx notifyEx = collection as INotifyCollectionChangedEx;
                if (notifyEx != null)
                {
                    ATWeakEventManager<INotifyCollectionChangedEx, NotifyCollectionChangedEventArgs>.RemoveHandler(notifyEx, "CollectionChangedEx", this.OnChanged, m_eventManager);
                }
                else
                {
                    ATWeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler((INotifyCollectionChanged)collection, "CollectionChanged", this.OnChanged, m_eventManager);
                }

                INotifyPropertiesChanged propsChanged = collection as INotifyPropertiesChanged;
                if (propsChanged != null)
                {
                    ATWeakEventManager<INotifyPropertiesChanged, PropertiesChangedEventArgs>.RemoveHandler(propsChanged, "PropertiesChanged", this.OnChanged, m_eventManager);
                }
                else
                {
                    var notifyProps = collection as System.ComponentModel.INotifyPropertyChanged;
                    if (notifyProps != null)
                    {
                        ATWeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler(notifyProps, "PropertyChanged", this.OnChanged, m_eventManager);
                    }
                }
            }
        }
    }
}
