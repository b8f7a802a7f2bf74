/*
 * Records, as extensions on XPContact objects, which search, contact set or extension set a
 * contact belongs to, and lets callers trace a contact back to a ContactSet or
 * ContactExtensionSet. The constructor picks a pair of lookup delegates based on the owner's type,
 * and they are evaluated on each query. The static Add helpers build an owner and attach it to
 * contacts without adding an equal one twice. The static Find methods ask a contact's owners from
 * the last to the first. Dispose turns the lookups off and, for a weak owner, also disposes the
 * owner object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
    //////////////////////////////////////////////////////////////////////////
    //
    // XPContactOwner - C#-File
    //
    // IExtension marking the owner (search, contact-set) of an XPContact
    //
    //////////////////////////////////////////////////////////////////////////

    internal class XPContactOwner : IExtension<XPContact>, IDisposable
    {
        /// <summary>
        /// Both delegates read Owner at call time, so a search owner yields whatever sets it holds
        /// at that moment; a null delegate means this owner type has no such set.
        /// </summary>
        private readonly Func<ContactSet> m_findContactSet;
        private readonly Func<ContactExtensionSet> m_findBaseContactSet;
        private bool m_disposed;

        //--------------------------------------------------------------------
        // constructor
        //
        internal XPContactOwner(object a_owner, bool a_weakOwner)
        {
            // A null owner is rejected at once, because every lookup and GetHashCode depend on it.
            Owner = a_owner ?? throw new ArgumentNullException(nameof(a_owner));
            if (Owner is XPContactSearch)
            {
                m_findContactSet = () => ((XPContactSearch)Owner)?.ContactSet;
                m_findBaseContactSet = () => ((XPContactSearch)Owner)?.BaseContactSet;
            }
            else if (Owner is ContactSet)
            {
                m_findContactSet = () => (ContactSet)Owner;
                // A ContactSet owner answers both lookups with itself.
                m_findBaseContactSet = () => (ContactSet)Owner;
            }
            else if (Owner is XPContactExtensionSet)
            {
                // An extension set has no ContactSet, so FindContactSet returns null for it and
                // the static search moves on to other owners.
                m_findContactSet = null;
                m_findBaseContactSet = () => ((XPContactExtensionSet)Owner)?.BaseContactSet;
            }
            else
            {
                // Any other owner type is refused, so every instance has a base-set lookup.
                throw new ArgumentOutOfRangeException(nameof(a_owner), string.Format("Invalid XPContactOwner-Type '{0}'", a_owner.GetType()));
            }
            IsWeakOwner = a_weakOwner;
        }

        //--------------------------------------------------------------------
        // property: IsWeakOwner
        //
        internal bool IsWeakOwner { get; }

        //--------------------------------------------------------------------
        // property: Owner
        //
        public object Owner { get; private set; }

        //--------------------------------------------------------------------
        // method: FindContactSet
        //
        public ContactSet FindContactSet()
        {
            // After Dispose both lookups return null, so the static searches skip a disposed
            // owner.
            if (m_disposed)
            {
                return null;
            }
            return m_findContactSet?.Invoke();
        }
        public static ContactSet FindContactSet(XPContact a_contact)
        {
            // Contacts without extensions return null without reading the Extensions collection.
            if (a_contact?.HasExtensions != true)
            {
                return null;
            }
            var extensions = a_contact.Extensions.FindAll<XPContactOwner>();
            // Owners are asked in reverse of the FindAll order. For example, with owners [search,
            // extension set], the extension set is asked first; it returns null for the
            // ContactSet, so the search answers.
            foreach (var extension in extensions.Reverse())
            {
                var contactSet = extension?.FindContactSet();
                if (contactSet != null)
                {
                    return contactSet;
                }
            }
            return null;
        }

        //--------------------------------------------------------------------
        // method: FindBaseContactSet
        //
        public ContactExtensionSet FindBaseContactSet()
        {
            if (m_disposed)
            {
                return null;
            }
            return m_findBaseContactSet?.Invoke();
        }
        public static ContactExtensionSet FindBaseContactSet(XPContact a_contact)
        {
            if (a_contact?.HasExtensions != true)
            {
                return null;
            }
            var extensions = a_contact.Extensions.FindAll<XPContactOwner>();
            foreach (var extension in extensions.Reverse())
            {
                var contactSet = extension?.FindBaseContactSet();
                if (contactSet != null)
                {
                    return contactSet;
                }
            }
            return null;
        }

        //--------------------------------------------------------------------
        // method: Attach
        //
        public void Attach(XPContact owner)
        {
        }

        //--------------------------------------------------------------------
        // method: Detach
        //
        public void Detach(XPContact owner)
        {
        }

        //--------------------------------------------------------------------
        // method: Dispose
        //
        public void Dispose()
        {
            m_disposed = true;
            // Only a weak owner has its owner object disposed; a non-weak owner just stops
            // answering lookups.
            if (IsWeakOwner)
            {
                Owner.SafeDispose();
            }
        }
        public static void SafeDispose(XPContact a_contact)
        {
            if (a_contact == null)
            {
                return;
            }
            var extensions = a_contact.Extensions.FindAll<XPContactOwner>();
            foreach (var item in extensions)
            {
                // Only weak owners are disposed and removed from the contact; other owner records
                // stay attached.
                if (item.IsWeakOwner)
                {
                    ((object)item).SafeDispose();
                    a_contact.Extensions.Remove(item);
                }
            }
        }

        //--------------------------------------------------------------------
        // method: Add
        //
        public static void Add(object a_owner, bool a_temporary, params XPContact[] a_contacts)
        {
            // The params form passes the call on to the enumerable form, with the flag moved to
            // the end.
            Add(a_owner, a_contacts, a_temporary);
        }
        public static void Add(object a_owner, IEnumerable<XPContact> a_contacts, bool a_temporary = true)
        {
            if (a_contacts == null)
            {
                return;
            }
            // a_temporary becomes the weak flag, so owners added through this overload are weak by
            // default. A new instance is made on each call.
            var xpOwner = new XPContactOwner(a_owner, a_temporary);
            xpOwner.Add(a_contacts);
        }
        public void Add(params XPContact[] a_contacts)
        {
            Add((IEnumerable<XPContact>)a_contacts);
        }
        public void Add(IEnumerable<XPContact> a_contacts)
        {
            if (a_contacts == null)
            {
                return;
            }
            foreach (var contact in a_contacts)
            {
                // Duplicates are judged by Equals and not by reference, so a second owner object
                // for the same owner and flag is not added again.
                if (!contact.Extensions.Any(x => x.Equals(this)))
                {
                    contact.Extensions.Add(this);
                }
            }
        }

        //--------------------------------------------------------------------
        // method: Remove
        //
        public void Remove(params XPContact[] a_contacts)
        {
            Remove((IEnumerable<XPContact>)a_contacts);
        }
        public void Remove(IEnumerable<XPContact> a_contacts)
        {
            if (a_contacts == null)
            {
                return;
            }
            foreach (var contact in a_contacts)
            {
                if (contact.HasExtensions)
                {
                    // Remove is repeated until it reports nothing removed, which clears every
                    // matching entry.
                    while (contact.Extensions.Remove(this))
                    {
                    }
                }
            }
        }

        //--------------------------------------------------------------------
        // method: Equals
        //
        public override bool Equals(object a_other)
        {
            if (a_other == this)
            {
                return true;
            }
            var otherOwner = a_other as XPContactOwner;
            // Two owners are equal when they wrap the same owner reference and have the same weak
            // flag.
            return otherOwner != null && otherOwner.Owner == Owner && otherOwner.IsWeakOwner == IsWeakOwner;
        }

        //--------------------------------------------------------------------
        // method: GetHashCode
        //
        public override int GetHashCode()
        {
            // Hashing only Owner is consistent with Equals, because equal instances always share
            // the same Owner.
            return Owner.GetHashCode();
        }
    }
}
