/*
 * Keeps contacts that show the user's own picture up to date. The extension is attached to
 * XPContact objects and holds weak references to them. An observer follows the component's Self
 * property and the Picture property of the current self contact. When either changes,
 * RaisePictureChanged forwards the old and new picture to every live attached contact except the
 * self contact, and drops references whose contacts were collected.
 */
namespace CALBEREL.XPhone.Model.CContacts
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Threading.Tasks;

    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.XPhone.Model.Extensions;

    using CALBEREL;

    internal class XPContactSelfMonitor : System.ServiceModel.IExtension<XPContact>
    {
        private readonly XPComponentContacts Component;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(
            ATPropertyObserver.SourceReference.Weak);
        private readonly ATThreadSafeList<WeakReference<XPContact>> Contacts = new ATThreadSafeList<WeakReference<XPContact>>();

        public XPContactSelfMonitor(XPComponentContacts a_component)
        {
            Component = a_component ?? throw new ArgumentNullException(nameof(a_component));

            // The change arguments are cast with as. If they are not of the byte-array type the
            // cast gives null, and the call acts as a full refresh with no old value.
            m_observer.RegisterHandler<XPContact>(XPContact.PictureProperty, (s, c) =>
            {
                RaisePictureChanged(c as PropertyChangedEventArgs<byte[]>);
            });

            m_observer.RegisterHandler<XPComponentContacts>(XPComponentContacts.SelfProperty, (s, c) =>
            {
                // When the self contact is replaced, observation moves to the new one and all
                // contacts get its current picture with a null old value.
                m_observer.AddOrReplaceSource(s.Self);
                RaisePictureChanged();
            });
            m_observer.AddSource(a_component);
            m_observer.AddOrReplaceSource(a_component.Self);
        }

        internal void RaisePictureChanged(PropertyChangedEventArgs<byte[]> a_change = null)
        {
            try
            {
                byte[] oldValue;
                byte[] newValue;
                // The removal list is created only when a collected reference is found, so the
                // common case allocates nothing.
                var remove = new Lazy<List<WeakReference<XPContact>>>();

                if(a_change != null)
                {
                    oldValue = a_change.OldValue;
                    newValue = a_change.NewValue;
                }
                else
                {
                    oldValue = null;
                    newValue = Component.Self?.Picture;
                }

                // Iterates a copy, so attaching or detaching during the loop and the removals
                // below do not disturb the enumeration.
                Contacts.ToList().ForEach(x => 
                {
                    if(x.TryGetTarget(out var contact))
                    {
                        // The user's own contact is where the change comes from; raising it there
                        // again would come straight back here.
                        if(!ReferenceEquals(contact, Component.Self))
                        {
                            contact.RaisePictureChanged(oldValue, newValue);
                        }
                    }
                    else
                    {
                        remove.Value.Add(x);
                    }
                });

                // remove from main list
                if(remove.IsValueCreated)
                {
                    remove.Value.ForEach(x => Contacts.Remove(x));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A null contact, one without extensions or one that is not the self contact gives null,
        /// so only the self contact can yield the monitor.
        /// </summary>
        public static XPContactSelfMonitor GetSelfMonitor(XPContact a_contact)
        {
            if(a_contact is null || !a_contact.HasExtensions)
            {
                return null;
            }
            if(!a_contact.IsSelf)
            {
                return null;
            }
            return a_contact.Extensions.Find<XPContactSelfMonitor>();
        }

        public byte[] Picture => Component.Self?.Picture;

        #region IExtension

        public void Attach(XPContact owner)
        {
            if(owner is null)
            {
                return;
            }

            Contacts.Add(new WeakReference<XPContact>(owner));
            // The new owner is told its current picture on the thread pool, with a null old value,
            // so Attach returns without waiting for the handlers.
            Task.Run(() => { owner.RaisePictureChanged(null, owner.Picture); });
        }

        public void Detach(XPContact owner)
        {
            if(owner is null)
            {
                return;
            }

            // Besides the owner, every reference whose contact was collected is removed too.
            Contacts.RemoveAll(x =>
            {
                if(x.TryGetTarget(out var contact))
                {
                    return contact == owner;
                }
                return true;
            });
            Task.Run(() => { owner.RaisePictureChanged(null, owner.Picture); });
        }

        #endregion
    }
}
