/*
 * Watches an object's property change events and forwards them to observable handlers. The
 * abstract base keeps a thread-safe list of cleanup actions, which SmartDispose runs while logging
 * any failure. The strong and weak implementations subscribe to PropertiesChanged when the source
 * offers it, otherwise to PropertyChanged, and then call Attach on every handler. Each event is
 * relayed to all handlers, through the dispatcher when one is given. SmartDispose runs the cleanup
 * actions, removes the subscription and calls Detach on every handler, once per observer. The weak
 * variant holds the source through a WeakReference, registers via ATWeakEventManager and can
 * filter PropertyChanged by the property names the handlers report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Model
{
    public abstract class ATObservableObserver : IATObservableObserver, IATSmartDisposable
    {
        /// <summary>
        /// Filled by AddCleanUpAction and drained by SmartDispose.
        /// </summary>
        private readonly ATThreadSafeList<Action> m_cleanup = new ATThreadSafeList<Action>();
        public abstract Boolean IsWeak { get; }

        public abstract Object GetSource();

        public void AddCleanUpAction(Action a_action)
        {
            if (a_action == null)
            {
                throw new ArgumentNullException("a_action");
            }

            m_cleanup.Add(a_action);
        }

        /// <summary>
        /// Each action taken from the list runs once, and a throwing action is logged without
        /// stopping the ones after it.
        /// </summary>
        public virtual void SmartDispose()
        {
            List<Action> execute = m_cleanup.Swap(null);
            foreach (Action action in execute)
            {
                try
                {
                    action();
                }
                catch (System.Exception x)
                {
                    ATLogFactory.Default.ERROR(x);
                }
            }
        }
    }

    public class ATStrongObservablePropertyObserverImpl : ATObservableObserver
    {
        private readonly IReadOnlyList<IATObservableHandler> m_handler;
        private readonly Object m_source;
        private readonly Action<Action> m_dispatcher;
        private Int32 m_detached;

        public ATStrongObservablePropertyObserverImpl(Object a_source, IReadOnlyList<IATObservableHandler> a_handler, Action<Action> a_dispatcher = null)
        {
            if (a_source == null)
            {
                throw new ArgumentNullException("a_source");
            }
            if (a_handler == null)
            {
                throw new ArgumentNullException("a_handler");
            }

            m_source = a_source;
            m_handler = a_handler;
            m_dispatcher = a_dispatcher;

            {
                INotifyPropertiesChanged notify = m_source as INotifyPropertiesChanged;
                if (notify != null)
                {
                    notify.PropertiesChanged += this.OnPropertiesChanged;
                }
                else
                {
                    // A dispatcher requires the multi-property event; plain PropertyChanged is
                    // accepted only when no dispatcher is supplied.
                    if (m_dispatcher != null)
                    {
                        throw new InvalidCastException(String.Format("Class {0} does not implement INotifyPropertiesChanged", a_source.GetType()));
                    }

                    INotifyPropertyChanged notifyProps = m_source as INotifyPropertyChanged;
                    if (notifyProps == null)
                    {
                        throw new InvalidCastException(String.Format("Class {0} does not implement INotifyPropertyChanged", a_source.GetType()));
                    }

                    notifyProps.PropertyChanged += this.OnPropertyChanged;
                }
            }

            // Handlers are attached only after the subscription succeeded, so a constructor that
            // throws above never triggers attach callbacks.
            m_handler.ForEach(x => x.Attach(this));
        }

        /// <summary>
        /// Every PropertyChanged event is relayed; this class applies no property-name filter.
        /// </summary>
        private void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (m_dispatcher != null)
            {
                m_dispatcher(() =>
                {
                    m_handler.ForEach(x => x.RaisePropertyEvent(m_source, e));
                });
            }
            else
            {
                m_handler.ForEach(x => x.RaisePropertyEvent(m_source, e));
            }
        }

        private void OnPropertiesChanged(Object sender, PropertiesChangedEventArgs e)
        {
            if (m_dispatcher != null)
            {
                m_dispatcher(() =>
                {
                    m_handler.ForEach(x => x.RaisePropertiesEvent(m_source, e));
                });
            }
            else
            {
                m_handler.ForEach(x => x.RaisePropertiesEvent(m_source, e));
            }
        }

        public override Boolean IsWeak => false;

        public override Object GetSource()
        {
            return m_source;
        }

        public override void SmartDispose()
        {
            if (Interlocked.CompareExchange(ref m_detached, 1, 0) != 0)
            {
                return;
            }

            base.SmartDispose();

            // The same type test as in the constructor decides which event was subscribed, so the
            // cast in the else branch matches the interface that was checked there.
            INotifyPropertiesChanged notify = m_source as INotifyPropertiesChanged;
            if (notify != null)
            {
                notify.PropertiesChanged -= this.OnPropertiesChanged;
            }
            else
            {
                ((INotifyPropertyChanged)m_source).PropertyChanged -= this.OnPropertyChanged;
            }
            // Detach runs last, once the source's event no longer reaches this observer.
            m_handler.ForEach(x => x.Detach(this));
        }
    }

    public class ATWeakObservablePropertyObserverImpl : ATObservableObserver
    {
        private readonly IReadOnlyList<IATObservableHandler> m_handler;
        private readonly WeakReference m_source;
        private readonly Action<Action> m_dispatcher;
        private readonly ATWeakEventManagerServices.ManagerType m_eventManager;
        /// <summary>
        /// Property names forwarded from PropertyChanged; null means all are forwarded. The set is
        /// built only on the PropertyChanged path and only when the merged list is non-empty.
        /// </summary>
        private readonly HashSet<String> m_props;
        private Int32 m_detached;

        public ATWeakObservablePropertyObserverImpl(Object a_source, IReadOnlyList<IATObservableHandler> a_handler, Action<Action> a_dispatcher = null)
        {
            if (a_source == null)
            {
                throw new ArgumentNullException("a_source");
            }
            if (a_handler == null)
            {
                throw new ArgumentNullException("a_handler");
            }

            m_source = new WeakReference(a_source);
            m_handler = a_handler;
            m_dispatcher = a_dispatcher;

            // A null result, meaning every handler returned null, leaves m_source null and
            // subscribes to nothing, though the handlers are still attached. An empty list
            // subscribes without a filter. Example: lists [A] and [B] give m_props {A,B}.
            List<ATPropertyInfo> propInfo = GetObservedProperties();
            if (propInfo == null)
            {
                m_source = null;
            }
            else
            {
                INotifyPropertiesChanged notify = a_source as INotifyPropertiesChanged;
                if (notify != null)
                {
                    m_eventManager = ATWeakEventManager<INotifyPropertiesChanged, PropertiesChangedEventArgs>.AddHandler(notify, "PropertiesChanged", this.OnPropertiesChanged, ATWeakEventManagerServices.ManagerType.AutoForUIThread);
                }
                else
                {
                    if (m_dispatcher != null)
                    {
                        throw new InvalidCastException(String.Format("Class {0} does not implement INotifyPropertiesChanged", a_source.GetType()));
                    }

                    INotifyPropertyChanged notifyProps = a_source as INotifyPropertyChanged;
                    if (notifyProps == null)
                    {
                        throw new InvalidCastException(String.Format("Class {0} does not implement INotifyPropertyChanged", a_source.GetType()));
                    }
                    m_eventManager = ATWeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(notifyProps, "PropertyChanged", this.OnPropertyChanged, ATWeakEventManagerServices.ManagerType.AutoForUIThread);

                    if (propInfo.Count > 0)
                    {
                        m_props = new HashSet<String>();
                        propInfo.ForEach(p => m_props.Add(p.Name));
                    }
                }
            }

            m_handler.ForEach(x => x.Attach(this));
        }

        /// <summary>
        /// Example with m_props {A,B}: a change of C returns early, a change of A is relayed, and a
        /// null or empty name, which stands for all properties, is relayed too.
        /// </summary>
        private void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Exceptions thrown inside this block, including those from handlers run inline, are
            // discarded and never reach the code raising the event.
            try
            {
                if (m_props != null && String.IsNullOrEmpty(e.PropertyName) == false && m_props.Contains(e.PropertyName) == false)
                {
                    return;
                }
                // The source is captured strongly for the closure, so it cannot be collected
                // before dispatched handlers run.
                Object source = m_source.Target;
                if (source == null)
                {
                    return;
                }
                if (m_dispatcher != null)
                {
                    m_dispatcher(() =>
                    {
                        m_handler.ForEach(x => x.RaisePropertyEvent(source, e));
                    });
                }
                else
                {
                    m_handler.ForEach(x => x.RaisePropertyEvent(source, e));
                }
            }
            catch // swallow
            {
            }
        }

        /// <summary>
        /// PropertiesChanged events are never filtered by m_props.
        /// </summary>
        private void OnPropertiesChanged(Object sender, PropertiesChangedEventArgs e)
        {
            try
            {
                Object source = m_source.Target;
                if (source == null)
                {
                    return;
                }
                if (m_dispatcher != null)
                {
                    m_dispatcher(() =>
                    {
                        m_handler.ForEach(x => x.RaisePropertiesEvent(source, e));
                    });
                }
                else
                {
                    m_handler.ForEach(x => x.RaisePropertiesEvent(source, e));
                }
            }
            catch // swallow
            {
            }
        }

        /// <summary>
        /// Merges the handlers' lists: a handler returning null is skipped, an empty list from any
        /// handler means all properties and ends the merge, otherwise names are added once
        /// each. Example: [A,B] and [B,C] give [A,B,C]; [A] and [] give []. The first handler's own
        /// list is returned and extended in place.
        /// </summary>
        private List<ATPropertyInfo> GetObservedProperties()
        {
            List<ATPropertyInfo> res = null;
            foreach (IATObservableHandler observerHandler in m_handler)
            {
                List<ATPropertyInfo> observedProperties = observerHandler.GetObservedProperties();
                if (res == null)
                {
                    res = observedProperties;
                    if (res != null && res.Count == 0)
                    {
                        return res;
                    }
                    continue;
                }
                if (observedProperties == null)
                {
                    continue;
                }
                if (observedProperties.Count == 0)
                {
                    res.Clear();
                    return res;
                }
                foreach (ATPropertyInfo prop in observedProperties)
                {
                    if (res.Contains(prop) == false)
                    {
                        res.Add(prop);
                    }
                }
            }
            return res;
        }

        public override Boolean IsWeak => true;

        public override Object GetSource()
        {
            if (m_source == null)
            {
                return null;
            }
            return m_source.Target;
        }

        /// <summary>
        /// If the source has been collected, its registration is not removed, but the handlers are
        /// detached in every case.
        /// </summary>
        public override void SmartDispose()
        {
            if (Interlocked.CompareExchange(ref m_detached, 1, 0) != 0)
            {
                return;
            }

            base.SmartDispose();

            try
            {
                // GetSource also returns null for an observer whose handlers reported no
                // properties, because no event was subscribed for it.
                Object source = GetSource();
                if (source != null)
                {
                    INotifyPropertiesChanged notify = source as INotifyPropertiesChanged;
                    if (notify != null)
                    {
                        ATWeakEventManager<INotifyPropertiesChanged, PropertiesChangedEventArgs>.RemoveHandler(notify, "PropertiesChanged", this.OnPropertiesChanged, m_eventManager);
                    }
                    else
                    {
                        INotifyPropertyChanged notifyProps = source as INotifyPropertyChanged;
                        var propInfo = GetObservedProperties();
                        ATWeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(notifyProps, "PropertyChanged", this.OnPropertyChanged, m_eventManager);
                    }
                }
            }
            catch // swallow
            {
            }

            // Runs even when removing the registration threw, since that exception is swallowed
            // above.
            m_handler.ForEach(x => x.Detach(this));
        }
    }
}
