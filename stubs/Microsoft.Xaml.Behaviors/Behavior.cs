// Stand-in for Microsoft.Xaml.Behaviors (WPF behaviours library, not served): Behavior / Behavior<T> with
// attach and detach, and the attached Interaction.Behaviors collection that attaches what is added to it.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/xaml/behaviors", "b")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>An object that can be attached to one DependencyObject at a time.</summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject a_dependencyObject);
        void Detach();
    }

    public abstract class Behavior : Animatable, IAttachedObject
    {
        private readonly Type m_associatedType;
        private DependencyObject m_associatedObject;

        internal Behavior(Type a_associatedType)
        {
            m_associatedType = a_associatedType;
        }

        protected DependencyObject AssociatedObject => m_associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => m_associatedObject;

        /// <summary>
        /// Unlike the library, this stub raises no AssociatedObjectChanged event and skips
        /// OnAttached when attached to null; Detach below likewise skips OnDetaching when nothing
        /// is attached, where the library always calls it.
        /// </summary>
        public void Attach(DependencyObject a_dependencyObject)
        {
            if (a_dependencyObject == m_associatedObject)
                return;
            if (m_associatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another object.");
            if (a_dependencyObject != null && !m_associatedType.IsInstanceOfType(a_dependencyObject))
                throw new InvalidOperationException($"The behavior can only be attached to {m_associatedType.Name}.");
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

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
