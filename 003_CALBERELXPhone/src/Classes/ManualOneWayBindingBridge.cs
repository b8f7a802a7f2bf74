/*
 * Copies one named property of a source object, found by reflection, either to a named property of
 * a destination object or to a callback. Start subscribes to the source's INotifyPropertyChanged
 * event and pushes the current value once. After that, each change notification for the watched
 * name pushes the value again and is re-raised through PropertyChanged. Stop and Dispose remove
 * the subscription, which is what releases the source's reference to the bridge.
 */
using CALBEREL.Atlas;
using System;
using System.ComponentModel;
using System.Reflection;

namespace CALBEREL.XPhone.Classes
{
    public sealed class ManualOneWayBindingBridge : IDisposable
    {
        private readonly object m_sourceObject;
        private readonly string m_sourceProperty;
        private readonly PropertyInfo m_sourcePropertyInfo;

        private readonly object m_destinationObject;
        private readonly PropertyInfo m_destinationPropertyInfo;

        private readonly Action<object> m_destinationAction;

        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Type.GetProperty returns null when no public property has the given name. A null source
        /// PropertyInfo makes SetValue fail; that exception is rethrown from Start and swallowed on
        /// later changes. A null destination PropertyInfo only skips the property write.
        /// </summary>
        public ManualOneWayBindingBridge(object a_sourceObject, string a_sourceProperty, object a_destinationObject, string a_destinationProperty)
        {
            this.m_sourceObject = a_sourceObject;
            this.m_sourceProperty = a_sourceProperty;
            this.m_destinationObject = a_destinationObject;

            Type sourceType = this.m_sourceObject.GetType();
            this.m_sourcePropertyInfo = sourceType.GetProperty(this.m_sourceProperty);

            Type destinationType = this.m_destinationObject.GetType();
            this.m_destinationPropertyInfo = destinationType.GetProperty(a_destinationProperty);
        }

        /// <summary>
        /// With this constructor only the callback receives the value; the destination fields stay
        /// null, so SetValue skips the property write.
        /// </summary>
        public ManualOneWayBindingBridge(object a_sourceObject, string a_sourceProperty, Action<object> a_destinationAction)
        {
            this.m_sourceObject = a_sourceObject;
            this.m_sourceProperty = a_sourceProperty;

            Type sourceType = this.m_sourceObject.GetType();
            this.m_sourcePropertyInfo = sourceType.GetProperty(this.m_sourceProperty);

            this.m_destinationAction = a_destinationAction;
        }

        /// <summary>
        /// Subscribing before the first copy means a change raised right after the initial read
        /// still triggers a copy. The initial copy passes true, so a broken binding surfaces as an
        /// exception from Start.
        /// </summary>
        public void Start()
        {
            InitEvent();
            SetValue(true);
        }

        public void Stop()
        {
            DeinitEvent();
        }

        private void InitEvent()
        {
            if (this.m_sourceObject is INotifyPropertyChanged source)
            {
                source.PropertyChanged += SourcePropertyChanged;
            }
        }

        private void DeinitEvent()
        {
            if (this.m_sourceObject is INotifyPropertyChanged source)
            {
                source.PropertyChanged -= SourcePropertyChanged;
            }
        }

        /// <summary>
        /// Notifications for other names, including null or empty names, return here; only an exact
        /// match on the watched name copies and re-raises the event.
        /// </summary>
        private void SourcePropertyChanged(object a_sender, PropertyChangedEventArgs a_e)
        {
            if (a_e.PropertyName != this.m_sourceProperty)
            {
                return;
            }

            SetValue(false);

            PropertyChanged.SaveInvoke(this, a_e);
        }
        
        /// <summary>
        /// Reads the source value once and hands that same value to the destination property and to
        /// the callback, each when set. a_throwException decides whether a reflection or setter
        /// failure is rethrown (initial copy) or dropped (change notifications).
        /// </summary>
        private void SetValue(bool a_throwException)
        {
            try
            {
                object value = m_sourcePropertyInfo.GetValue(this.m_sourceObject);

                if (m_destinationPropertyInfo is not null && m_destinationObject is not null)
                {
                    m_destinationPropertyInfo.SetValue(this.m_destinationObject, value);
                }

                m_destinationAction?.Invoke(value);
            }
            catch (Exception)
            {
                if (a_throwException)
                {
                    throw;
                }
            }
        }

        public void Dispose()
        {            
            DeinitEvent();
        }
    }
}
