// Stand-in for Microsoft.Xaml.Behaviors (WPF behaviours library, not served): trigger actions, the trigger
// base that runs them, and an EventTrigger that runs its actions when a named event of its object fires.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        private readonly Type m_associatedType;
        private DependencyObject m_associatedObject;

        internal TriggerAction(Type a_associatedType)
        {
            m_associatedType = a_associatedType;
        }

        protected DependencyObject AssociatedObject => m_associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => m_associatedObject;

        public void Attach(DependencyObject a_dependencyObject)
        {
            if (a_dependencyObject == m_associatedObject)
                return;
            if (m_associatedObject != null)
                throw new InvalidOperationException("The action is already attached to another object.");
            if (a_dependencyObject != null && !m_associatedType.IsInstanceOfType(a_dependencyObject))
                throw new InvalidOperationException($"The action can only be attached to {m_associatedType.Name}.");
            m_associatedObject = a_dependencyObject;
            if (a_dependencyObject != null)
                OnAttached();
        }

        public void Detach()
        {
            if (m_associatedObject == null)
                return;
            OnDetaching();
            m_associatedObject = null;
        }

        /// <summary>
        /// The library gates this call on the action's IsEnabled property, which this stub does not
        /// have; here an action runs only while it is attached.
        /// </summary>
        internal void CallInvoke(object a_parameter)
        {
            if (m_associatedObject != null)
                Invoke(a_parameter);
        }

        protected abstract void Invoke(object a_parameter);

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private DependencyObject m_associatedObject;

        protected TriggerBase()
        {
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; }

        protected DependencyObject AssociatedObject => m_associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => m_associatedObject;

        public void Attach(DependencyObject a_dependencyObject)
        {
            if (a_dependencyObject == m_associatedObject)
                return;
            if (m_associatedObject != null)
                throw new InvalidOperationException("The trigger is already attached to another object.");
            m_associatedObject = a_dependencyObject;
            Actions.Attach(a_dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            if (m_associatedObject == null)
                return;
            OnDetaching();
            Actions.Detach();
            m_associatedObject = null;
        }

        /// <summary>Runs every action of the trigger with the given parameter.</summary>
        protected void InvokeActions(object a_parameter)
        {
            // The library first raises PreviewInvoke, whose handlers can cancel the run; this stub
            // has no such event and always runs every action.
            foreach (TriggerAction action in Actions)
                action.CallInvoke(a_parameter);
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>Runs its actions whenever the event named EventName of the associated object fires.</summary>
    public class EventTrigger : TriggerBase
    {
        private EventInfo m_event;
        private Delegate m_handler;

        public EventTrigger() { }

        public EventTrigger(string a_eventName)
        {
            EventName = a_eventName;
        }

        public string EventName { get; set; } = "Loaded";

        /// <summary>
        /// Only the associated object's own event is hooked; the library's EventTrigger can also
        /// listen on a SourceObject or SourceName, which this stub does not offer.
        /// </summary>
        protected override void OnAttached()
        {
            m_event = AssociatedObject.GetType().GetEvent(EventName);
            if (m_event == null)
                throw new ArgumentException($"The event '{EventName}' is not found on {AssociatedObject.GetType().Name}.");
            MethodInfo onEvent = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            m_handler = Delegate.CreateDelegate(m_event.EventHandlerType, this, onEvent);
            m_event.AddEventHandler(AssociatedObject, m_handler);
        }

        protected override void OnDetaching()
        {
            m_event?.RemoveEventHandler(AssociatedObject, m_handler);
            m_event = null;
            m_handler = null;
        }

        private void OnEvent(object a_sender, EventArgs a_args)
        {
            InvokeActions(a_args);
        }
    }
}
