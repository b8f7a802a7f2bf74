// Stand-in for Microsoft.Xaml.Behaviors (WPF behaviours library, not served): the attached Behaviors and
// Triggers collections; whatever is added to one is attached to the collection's owner, removed items detach.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> m_attached = new List<T>();
        private DependencyObject m_associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject => m_associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => m_associatedObject;

        public void Attach(DependencyObject a_dependencyObject)
        {
            if (a_dependencyObject == m_associatedObject)
                return;
            if (m_associatedObject != null)
                throw new InvalidOperationException("The collection is already attached to another object.");
            m_associatedObject = a_dependencyObject;
            foreach (T item in this)
                AttachItem(item);
        }

        public void Detach()
        {
            foreach (T item in m_attached.ToArray())
                DetachItem(item);
            m_associatedObject = null;
        }

        /// <summary>
        /// The same instance held twice is attached once here and otherwise tolerated, unlike the
        /// library's collection, which throws InvalidOperationException when one item is added a
        /// second time.
        /// </summary>
        private void AttachItem(T a_item)
        {
            if (m_associatedObject == null || m_attached.Contains(a_item))
                return;
            a_item.Attach(m_associatedObject);
            m_attached.Add(a_item);
        }

        private void DetachItem(T a_item)
        {
            if (m_attached.Remove(a_item))
                a_item.Detach();
        }

        private void OnCollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            // Reset (Clear) names no old items: everything attached that is no longer held detaches.
            foreach (T item in m_attached.ToArray())
                if (!Contains(item))
                    DetachItem(item);
            foreach (T item in this)
                AttachItem(item);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject a_obj)
        {
            var behaviors = (BehaviorCollection)a_obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                a_obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject a_obj)
        {
            var triggers = (TriggerCollection)a_obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                a_obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnCollectionChanged(DependencyObject a_obj, DependencyPropertyChangedEventArgs a_args)
        {
            (a_args.OldValue as IAttachedObject)?.Detach();
            (a_args.NewValue as IAttachedObject)?.Attach(a_obj);
        }
    }
}
