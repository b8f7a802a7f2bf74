/*
 * Tracks string keys that each ask for field monitoring of one contact and folds them into a
 * single registration with the contact's VDCContactMonitorSwitchExtension: the first key registers
 * this object, and removing the last key unregisters it. Attach and Detach move that registration
 * between owners, and the weak parent reference lets the switch drop this object once the parent
 * is gone.
 */
using System;

namespace CALBEREL.Atlas.VDir.Contacts
{
    public class VDCContactMonitorKeyExtension: System.ServiceModel.IExtension<VDCContact>, IVDCContactMonitorSwitch, IATSmartDisposable
    {
        /// <summary>
        /// Weak, so this extension does not keep the parent alive.
        /// </summary>
        private readonly System.WeakReference Parent;
        /// <summary>
        /// Created by the first enable; every other read checks IsValueCreated first, so it never
        /// creates the list.
        /// </summary>
        private readonly Lazy<ATThreadSafeList<string>> m_monitorKeys = new Lazy<ATThreadSafeList<string>>();

        public VDCContactMonitorKeyExtension(object a_parent)
        {
            if (a_parent == null)
                throw new ArgumentNullException(nameof(a_parent));
            Parent = new System.WeakReference(a_parent);
        }

        public bool IsMonitored => m_monitorKeys.IsValueCreated && m_monitorKeys.Value.Count > 0;

        public void RefreshMonitor()
        {
            var owner = Owner;
            if (owner != null)
                VDCContactMonitorSwitchExtension.GetOrAdd(owner).RefreshMonitor();
        }

        /// <summary>
        /// Enable/disable monitoring of current fields for specific key. Monitoring of fields stays enabled while any key is registered.
        /// </summary>
        /// <param name="a_enable">true to interest about change of fields; false to deinterest</param>
        /// <param name="a_key">an identifier for this interest request</param>
        /// <returns>true if the first key was added or the last key was removed; otherwise false</returns>
        public bool EnableMonitor(bool a_enable, string a_key = null, bool a_forceEnable = false)
        {
            var owner = Owner;
            // A first-ever enable therefore both forces the registration and counts as wasZero.
            bool isValueNonCreated = !m_monitorKeys.IsValueCreated;
            if (a_enable)
            {
                if (isValueNonCreated)
                    a_forceEnable = true;
                // Also the return value: enabling "a" and then "b" on a fresh instance returns
                // true, then false.
                var wasZero = isValueNonCreated || m_monitorKeys.Value.Count == 0;
                // A null key goes through Add without a checked result; a named key reaches the
                // switch only when TryAdd reports it as new.
                if (a_key == null)
                {
                    m_monitorKeys.Value.Add(a_key);
                    if ((wasZero || a_forceEnable) && owner != null)
                        VDCContactMonitorSwitchExtension.GetOrAdd(owner).AddMonitor(this, a_forceEnable);
                }
                else if (m_monitorKeys.Value.TryAdd(a_key) && (wasZero || a_forceEnable) && owner != null)
                {
                    VDCContactMonitorSwitchExtension.GetOrAdd(owner).AddMonitor(this, a_forceEnable);
                }
                return wasZero;
            }
            // With no list yet, or with an unknown key, nothing changes and false is returned.
            if (!isValueNonCreated && m_monitorKeys.Value.Remove(a_key))
            {
                if (m_monitorKeys.Value.Count == 0)
                {
                    // change to ref counter by zero
                    if (owner != null)
                    {
                        VDCContactMonitorSwitchExtension.GetOrAdd(owner).RemoveMonitor(this);
                        // Read again after unregistering: if a key was added meanwhile, its
                        // registration is restored with a forced refresh.
                        if (m_monitorKeys.Value.Count > 0)
                            VDCContactMonitorSwitchExtension.GetOrAdd(owner).AddMonitor(this, true);
                    }
                    return true;
                }
            }
            return false;
        }

        private VDCContact Owner { get; set; }


        /// <summary>
        /// Moves the registration; the new owner is only told when keys are held.
        /// </summary>
        public void Attach(VDCContact owner)
        {
            var oldOwner = Owner;
            Owner = owner;
            if (oldOwner != null)
                VDCContactMonitorSwitchExtension.GetOrAdd(oldOwner).RemoveMonitor(this);
            if (m_monitorKeys.IsValueCreated && m_monitorKeys.Value.Count > 0 && owner != null)
                VDCContactMonitorSwitchExtension.GetOrAdd(owner).AddMonitor(this, true);
        }

        public void Detach(VDCContact owner)
        {
            // Calls for any contact other than the current owner are ignored.
            if (!ReferenceEquals(owner, Owner))
                return;
            Owner = null;
            if (owner != null)
                VDCContactMonitorSwitchExtension.GetOrAdd(owner).RemoveMonitor(this);
        }

        public void SmartDispose()
        {
            var owner = Owner;
            owner?.Extensions.Remove(this);
        }

        public bool IsAlive => Parent.IsAlive;
    }
}
