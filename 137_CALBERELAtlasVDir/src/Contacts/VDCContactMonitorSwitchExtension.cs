/*
 * Reference-counts the monitor switches registered on one contact and turns that count into on/off
 * calls to a callback, by default the contact's ChangeOptionalExtensions. The first AddMonitor, or
 * a forced one, switches monitoring on; the RemoveMonitor that empties the set switches it off;
 * Attach pushes the current state and Detach sends a null refresh. A throttled check, run on adds,
 * refreshes and field changes, drops switches whose IsAlive is false and disposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.VDir.Contacts
{
    public sealed class VDCContactMonitorSwitchExtension: IExtension<VDCContact>
    {
        private readonly Action<VDCContact, bool?> m_setMonitor;
        private static readonly Action<VDCContact,bool?> m_defaultSetMonitor = (contact, monitorOn) => {
            contact.ChangeOptionalExtensions(monitorOn);
        };

        /// <summary>
        /// A null contact gets a new unattached instance; its Owner stays null, so its on/off calls
        /// do nothing.
        /// </summary>
        public static VDCContactMonitorSwitchExtension GetOrAdd(VDCContact a_contact)
        {
            if (a_contact == null)
                return new VDCContactMonitorSwitchExtension(null);
            return a_contact.Extensions.GetOrAddExtension(() => new VDCContactMonitorSwitchExtension());
        }

        public VDCContactMonitorSwitchExtension(Action<VDCContact, bool?> a_setMonitor = null)
        {
            m_setMonitor = a_setMonitor;
            if (m_setMonitor == null)
                m_setMonitor = m_defaultSetMonitor;
        }

        private VDCContact Owner { get; set; }

        /// <summary>
        /// Guarded by its own lock; its count is the reference count behind IsMonitored.
        /// </summary>
        private readonly HashSet<IVDCContactMonitorSwitch> m_monitorSwitches = new HashSet<IVDCContactMonitorSwitch>();
        /// <summary>
        /// Starting at Int32.MinValue lets the first ValidateMonitors run at once.
        /// </summary>
        private int m_nextValidateTicks = Int32.MinValue;
        private static readonly int m_validatePeriodTicks = 60 * 1000; // once per minute

        public void RefreshMonitor()
        {
            SetMonitor(IsMonitored);
            ValidateMonitors();
        }

        public void AddMonitor(IVDCContactMonitorSwitch a_switch, bool a_forceRefresh = false)
        {
            lock (m_monitorSwitches)
            {
                var refCount = m_monitorSwitches.Count;
                m_monitorSwitches.Add(a_switch);
                // With switches already present and no forced refresh, adding only grows the set.
                if (refCount > 0 && ! a_forceRefresh)
                    return;
            }
            SetMonitor(true);
            ValidateMonitors();
        }

        public void RemoveMonitor(IVDCContactMonitorSwitch a_switch)
        {
            lock (m_monitorSwitches)
            {
                // Switches off only when this call removed the last switch; an unknown switch is
                // ignored.
                if (!m_monitorSwitches.Remove(a_switch) || m_monitorSwitches.Count > 0)
                    return;
            }
            SetMonitor(false);
        }

        private void ValidateMonitors()
        {
            // do not run every call but once in a while
            try
            {
                // Runs at most once per m_validatePeriodTicks milliseconds of
                // Environment.TickCount; any exception is swallowed.
                if (m_nextValidateTicks > Environment.TickCount)
                    return;
                m_nextValidateTicks = Environment.TickCount + m_validatePeriodTicks;
                List<IVDCContactMonitorSwitch> dead;
                lock (m_monitorSwitches)
                {
                    dead = m_monitorSwitches.Where(x => !x.IsAlive).ToList();
                    dead.ForEach(sw => m_monitorSwitches.Remove(sw));
                }
                // Disposed outside the lock; the state is set again only if something was dropped.
                dead.ForEach(sw => ATCSServices.SafeDispose(sw));
                if (dead.Count > 0)
                    SetMonitor(IsMonitored);
            }
            catch
            {
            }
        }

        private void SetMonitor(bool? a_monitorOn, VDCContact a_owner = null)
        {
            // A null state uses only an explicitly passed owner, and only Detach passes one.
            if (a_owner == null && a_monitorOn != null)
                a_owner = Owner;
            if (a_owner != null)
                m_setMonitor(a_owner, a_monitorOn);
        }

        public bool IsMonitored
        {
            get
            {
                lock (m_monitorSwitches)
                    return m_monitorSwitches.Count > 0;
            }
        }

        public void Attach(VDCContact owner)
        {
            // A second attach throws, even for the same contact.
            if (Owner != null)
                throw new InvalidOperationException($"Multiple attach of VDCContactMonitorSwitchExtension is not allowed");
            Owner = owner;
            SetMonitor(IsMonitored);
            // Each field change of the owner triggers the throttled validation.
            if (owner != null)
                owner.FieldsChanged += owner_FieldsChanged;
        }

        public void Detach(VDCContact owner)
        {
            if (!ReferenceEquals(owner, Owner))
                return;
            Owner = null;
            // Owner is cleared first, so the null refresh goes to the detached contact passed in.
            SetMonitor(null, owner);
            if (owner != null)
                owner.FieldsChanged -= owner_FieldsChanged;
        }

        private void owner_FieldsChanged(object sender, ATEventArg<IReadOnlyDictionary<string, VDCField>> e)
        {
            ValidateMonitors();
        }
    }
}
