/*
 * Provides the base for handlers that receive relayed property and collection events. Other code
 * can react through it when an observer is attached or detached, or when any change occurs. Attach
 * and Detach run every registered attach/detach callback with this handler, the observer, and true
 * or false. RegisterAnyChangeHandler wraps actions taking zero, one or two objects in ATWeakAction
 * and stores them in a lazily created thread-safe list. Subclasses call RaiseAnyChangeEvent to run
 * those wrappers with a source and a change. SmartDispose disposes every stored wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Model
{
    public abstract class ATObservableHandler : IATObservableHandler, IATSmartDisposable
    {
        /// <summary>
        /// Created on the first RegisterAttachDetachHandler; while null, Attach and Detach return
        /// at once.
        /// </summary>
        private List<ATWeakAction<IATObservableHandler, IATObservableObserver, Boolean>> m_attachDetachHandler;
        /// <summary>
        /// Created on the first RegisterAnyChangeHandler; while null, RaiseAnyChangeEvent returns
        /// at once.
        /// </summary>
        private ATThreadSafeList<ATWeakAction> m_anyChangeHandler;

        public abstract bool IsWeak { get; }

        public abstract void RaisePropertyEvent(object a_source, PropertyChangedEventArgs a_args);

        public abstract void RaisePropertiesEvent(object a_source, PropertiesChangedEventArgs a_args);

        public abstract void RaiseCollectionEvent<T>(Object a_source, ATPropertyInfo a_property, Object a_collection, T a_args) where T : EventArgs;

        public abstract List<ATPropertyInfo> GetObservedProperties();

        /// <summary>
        /// Disposes the wrappers but leaves both lists in place, so later Attach, Detach or raise
        /// calls still iterate the disposed entries.
        /// </summary>
        public virtual void SmartDispose()
        {
            if (m_attachDetachHandler != null)
            {
                m_attachDetachHandler.ForEach(x => x.SmartDispose());
            }

            if (m_anyChangeHandler != null)
            {
                m_anyChangeHandler.ForEach(x => x.SmartDispose());
            }
        }

        /// <summary>
        /// Observers call this after subscribing, and each callback receives true for attach.
        /// </summary>
        public void Attach(IATObservableObserver a_observer)
        {
            if (m_attachDetachHandler == null)
            {
                return;
            }
            m_attachDetachHandler.ForEach(x => x.Execute(this, a_observer, true));
        }

        public void Detach(IATObservableObserver a_observer)
        {
            if (m_attachDetachHandler == null)
            {
                return;
            }
            m_attachDetachHandler.ForEach(x => x.Execute(this, a_observer, false));
        }

        /// <summary>
        /// The second ATWeakAction argument is true when the handler is treated as not weak.
        /// a_weakHandler overrides IsWeak when given. Example: on a handler whose IsWeak is true,
        /// passing false makes the argument true.
        /// </summary>
        public void RegisterAttachDetachHandler(Action<IATObservableHandler, IATObservableObserver, Boolean> a_handler, Boolean? a_weakHandler = null)
        {
            if (a_handler == null)
            {
                throw new ArgumentNullException("a_handler");
            }

            if (m_attachDetachHandler == null)
            {
                m_attachDetachHandler = new List<ATWeakAction<IATObservableHandler, IATObservableObserver, Boolean>>()
                {
                    new ATWeakAction<IATObservableHandler, IATObservableObserver, Boolean>(a_handler, (a_weakHandler ?? IsWeak) == false),
                };
            }
            else
            {
                m_attachDetachHandler.Add(new ATWeakAction<IATObservableHandler, IATObservableObserver, bool>(a_handler, (a_weakHandler ?? IsWeak) == false));
            }
        }

        /// <summary>
        /// CompareExchange installs a new list only if none exists yet, so threads registering at
        /// the same time end up adding to one shared list.
        /// </summary>
        private void RegisterAnyChangeHandler(ATWeakAction a_handler)
        {
            if (m_anyChangeHandler == null)
            {
                if (Interlocked.CompareExchange(ref m_anyChangeHandler, new ATThreadSafeList<ATWeakAction>(), null) == null)
                {
                    var validate = m_anyChangeHandler;
                    if (validate == null)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }

            m_anyChangeHandler.Add(a_handler);
        }

        public void RegisterAnyChangeHandler(Action a_handler)
        {
            if (a_handler == null)
            {
                throw new ArgumentNullException("a_handler");
            }

            // Every overload passes IsWeak == false as the wrapper's flag, unlike
            // RegisterAttachDetachHandler, which lets the caller override it.
            RegisterAnyChangeHandler(new ATWeakAction(a_handler, IsWeak == false));
        }

        public void RegisterAnyChangeHandler(Action<Object> a_handler)
        {
            if (a_handler == null)
            {
                throw new ArgumentNullException("a_handler");
            }

            RegisterAnyChangeHandler((ATWeakAction)new ATWeakAction<Object>(a_handler, IsWeak == false));
        }

        public void RegisterAnyChangeHandler(Action<Object, Object> a_handler)
        {
            if (a_handler == null)
            {
                throw new ArgumentNullException("a_handler");
            }

            RegisterAnyChangeHandler((ATWeakAction)new ATWeakAction<Object, Object>(a_handler, IsWeak == false));
        }

        /// <summary>
        /// Each wrapper is invoked with both values, and an exception from one handler is swallowed
        /// so the remaining handlers still run.
        /// </summary>
        protected void RaiseAnyChangeEvent(Object a_source, Object a_change)
        {
            if (m_anyChangeHandler == null)
            {
                return;
            }

            m_anyChangeHandler.ForEach(x =>
            {
                try
                {
                    x.AutoExecute(a_source, a_change, false);
                }
                catch // swallow
                {
                }
            });
        }
    }
}
