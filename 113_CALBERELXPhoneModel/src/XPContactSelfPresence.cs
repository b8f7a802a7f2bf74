/*
 * Exposes the presence of an XPComponentPresence as an extension on the user's own XPContact
 * objects, and passes changes of that component's UserPresence on to every attached contact. A
 * property observer watches UserPresence and calls RaisePresenceChanged, which notifies each live
 * contact and prunes those already collected. Attach and Detach add or remove a contact, then
 * notify it on a thread-pool task. The presence getters read the component on each call and yield
 * null or zero while it is disabled.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Provides presence for XPContact.
    /// </summary>
    internal class XPContactSelfPresence : System.ServiceModel.IExtension<XPContact>
    {
        private readonly XPComponentPresence Component;
        private readonly Atlas.Model.ATPropertyObserver m_observer = Atlas.Model.ATPropertyObserver.Create(Atlas.Model.ATPropertyObserver.SourceReference.Weak, null, true, true);
        /// <summary>
        /// Contacts are held weakly, so this list never keeps a contact alive; dead entries are
        /// pruned in RaisePresenceChanged and Detach.
        /// </summary>
        private readonly ATThreadSafeList<WeakReference<XPContact>> Contacts = new ATThreadSafeList<WeakReference<XPContact>>();

        public XPContactSelfPresence(XPComponentPresence a_component)
        {
            Component = a_component ?? throw new ArgumentNullException(nameof(a_component));

            m_observer.RegisterHandler<XPComponentPresence>(XPComponentPresence.UserPresenceProperty, (s, c) => RaisePresenceChanged());
            m_observer.AddSource(a_component, Atlas.Model.ATPropertyObserver.SourceReference.Strong);
        }

        internal void RaisePresenceChanged()
        {
            try
            {
                // Lazy creates the removal list only if a collected reference is actually found.
                Lazy<List<WeakReference<XPContact>>> remove = new Lazy<List<WeakReference<XPContact>>>();

                // Iterating a ToList snapshot lets Attach, Detach and the later removals change
                // Contacts without disturbing this loop.
                Contacts.ToList().ForEach(x =>
                {
                    if (x.TryGetTarget(out XPContact contact) == false)
                        remove.Value.Add(x);
                    else
                        contact.RaisePresenceChanged();
                });

                if (remove.IsValueCreated)
                    remove.Value.ForEach(x => Contacts.Remove(x));
            }
            catch
            {
            }
        }

        public static XPContactSelfPresence GetSelfPresence(XPContact a_contact)
        {
            // Contacts that are not self, or have no extensions, get null, so callers must check
            // the result.
            if (a_contact == null || a_contact.HasExtensions == false || a_contact.IsSelf == false)
                return null;

            return a_contact.Extensions.Find<XPContactSelfPresence>();
        }

        public USMPresenceState PresenceFlags
        {
            get
            {
                // All three conditions must hold; for example, an online, enabled component with
                // null UserPresence still yields 0.
                if (Component.IsOnline && Component.UserPresence != null && Component.IsEnabled)
                    return USMPresenceState.MayShowUserLocation
                        | USMPresenceState.Status
                        | USMPresenceState.CompanyInfo
                        | USMPresenceState.MayShowUserPicture;

                return 0;
            }
        }

        public AUPAppointmentStatus PresenceStatus
        {
            get => Component.IsEnabled ? Component.UserPresence?.Status : null;
        }

        public IAUPPeriod PresencePeriod
        {
            get => Component.IsEnabled ? Component.UserPresence?.Period : null;
        }

        public string PresenceStatusText
        {
            get => Component.IsEnabled ? Component.UserPresence?.TeamStatusText : null;
        }

        public string PresenceInfo
        {
            get => Component.IsEnabled ? Component.UserPresence?.CompanyStatusText : null;
        }

        public void Attach(XPContact owner)
        {
            if (owner == null)
                return;

            Contacts.Add(new WeakReference<XPContact>(owner));
            // The notification runs asynchronously, so Attach returns before the contact raises
            // its change.
            Task.Run(() => owner.RaisePresenceChanged());
        }

        public void Detach(XPContact owner)
        {
            if (owner == null)
                return;

            // Besides the owner, the predicate also drops every entry whose target has been
            // collected.
            Contacts.RemoveAll(x => x.TryGetTarget(out XPContact contact) ? object.ReferenceEquals(contact, owner) : true);
            Task.Run(() => owner.RaisePresenceChanged());
        }
    }
}
