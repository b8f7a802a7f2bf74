using System;

namespace CALBEREL.Atlas.Model
{
    /// <summary>
    /// This class supports an instance that serves as a weak reference to another instance,
    /// which can be further guarded for getting garbage collected by holding a strong reference to
    /// the target.
    /// </summary>
    public class ATAutoWeakReference : WeakReference
    {
        /// <summary>
        /// Set only in strong mode; this reference keeps the target from being collected.
        /// </summary>
        private object m_strongReference = null;

        public ATAutoWeakReference(object a_target, bool a_strong = false): base(a_target)
        {
            IsStrong = a_strong;
            if (IsStrong) { m_strongReference = a_target; }
        }

        public ATAutoWeakReference(object a_target, bool a_trackResurrection, bool a_strong)
            : base(a_target, a_trackResurrection)
        {
            IsStrong = a_strong;
            if (IsStrong) { m_strongReference = a_target; }
        }

        /// <summary>
        /// Fixed at construction; switching modes needs a new instance.
        /// </summary>
        public bool IsStrong { get; private set; }

        /// <summary>Strong or weak reference to the instance.</summary>
        public override object Target
        {
            get { return base.Target; }
            set 
            { 
                base.Target = value;
                // Keeps the strong copy in step with the new target so GetTarget returns it.
                if (IsStrong) { m_strongReference = value; }
            }
        }

        public T GetTarget<T>() where T: class
        {
            if (IsStrong)
            {
                // Strong mode reads the held reference. The cast throws if the target is not a T.
                return (T)m_strongReference;
            }
            else
            {
                return (T)base.Target;
            }
        }
    }
}
