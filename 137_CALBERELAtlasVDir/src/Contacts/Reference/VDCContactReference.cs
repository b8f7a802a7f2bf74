/*
 * Keeps a contact tied to a single referenced contact and merges that reference's field data into
 * it. VDCContactReferenceExtension sits in the owning contact's extension collection.
 * SetReferences picks the one reference. AddOrUpdateReferenceData copies non-protected fields from
 * fresh reference data into a cached copy and into the owner. RemoveReferenceData clears exactly
 * those merged fields from the owner again, using the field names each ReferenceItem recorded. The
 * static extension methods find the extension on a contact null-safely; for the adapter they fall
 * back to the contact's own adapterId field when no extension is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.VDir.Contacts.Reference
{
    #region VDC contact reference extension

    /// <summary>
    /// Holds at most one ReferenceItem, because SetReferences rejects more than one reference.
    /// Owner is set through Attach and released through Detach.
    /// </summary>
    public class VDCContactReferenceExtension : IExtension<VDCContact>
    {
        public VDCContactReferenceExtension(IEnumerable<VDCContact> a_references, HashSet<string> a_protectedFields)
        {
            // MinValue means the reference has not been confirmed yet; AddOrUpdateReferenceData
            // stamps the current UTC time on a non-temporary update.
            this.ReferenceFoundUtc = DateTime.MinValue;

            // Runs before Attach, so Owner is still null here and SetReferences skips the owner
            // update; m_referenceData is already created by its field initializer.
            this.SetReferences(a_references);
            
            // The caller's set is stored as is, not copied, so later changes the caller makes to
            // it change what IsFieldProtected and the merge filter see.
            this.m_protectedFields = a_protectedFields;
            if (this.m_protectedFields == null)
            {
                // A null set falls back to one static empty set shared by every instance, so no
                // field is protected.
                this.m_protectedFields = VDCContactReferenceExtension.m_emptyFields;
            }
        }

        internal static VDCContactReferenceExtension Lookup(VDCContact a_contact, bool a_throw = false)
        {
            // The a_contact argument is dereferenced directly; the extension methods below check
            // it for null before calling.
            if (!a_contact.HasExtensions)
            {
                return null;
            }

            return a_contact.Extensions.Find<VDCContactReferenceExtension>();
        }
        
        /// <summary>
        /// Source
        /// </summary>
        public VDCContact Owner { get; private set; }

        /// <summary>
        /// Adapter Ref from import
        /// </summary>
        public ATGuid? OriginalAdapterRefID { get; private set; }

        /// <summary>
        /// Original DN from import
        /// </summary>
        public String OriginalDistinguishedName { get; private set; }

        /// <summary>
        /// Timestamp when found
        /// </summary>
        public DateTime ReferenceFoundUtc { get; private set; }

        /// <summary>
        /// Original adapter, set if Ref is resolved
        /// </summary>
        public IVDCAdapter OriginalAdapterRef
        {
            get
            {
                // Data from a resolved reference wins; only when no merged data exists does the
                // getter fall back to the ID parsed from the reference's adapterId field.
                ReferenceItem r = this.m_referenceData.FirstOrDefault();
                if (r != null && r.Data != null)
                {
                    return r.Data.AdapterRef;
                }

                ATGuid refId = this.OriginalAdapterRefID.GetValueOrDefault(ATGuid.Empty);
                // An empty ID yields null here, although LookupCache would map the empty ID to the
                // seeded Unknown adapter.
                if (refId.IsEmptyGuid)
                {
                    return null;
                }

                return VDCAdapter.LookupCache(refId);
            }
        }

        /// <summary>
        /// References pointing to contact
        /// </summary>
        public IEnumerable<VDCContact> References
        {
            get
            {
                // Projected lazily, so each enumeration reflects the reference list at that
                // moment.
                return m_referenceData.Select(x => x.Reference);
            }
        }

        /// <summary>
        /// Associated contact data for a reference (if available)
        /// </summary>
        /// <param name="a_reference"></param>
        /// <returns></returns>
        public VDCContact GetReferenceData(VDCContact a_reference)
        {
            // Matching is by object identity, so an equal but distinct contact instance finds no
            // item and the method returns null.
            ReferenceItem r = this.m_referenceData.FirstOrDefault(x => (Object)x.Reference == (Object)a_reference);
            if (r != null)
            {
                return r.Data;
            }

            return null;
        }

        /// <summary>
        /// All protected fields
        /// </summary>
        public IEnumerable<String> ProtectedFields
        {
            get
            {
                return m_protectedFields;
            }
        }

        /// <summary>
        /// True if the field at least one reference defines this field as protected
        /// </summary>
        /// <param name="a_name"></param>
        /// <returns></returns>
        public bool IsFieldProtected(String a_name)
        {
            return this.m_protectedFields.Contains(a_name);
        }

        /// <summary>
        /// Sets Ref. data, doesnt refresh until next AddOrUpdateReferenceData() call
        /// </summary>
        /// <param name="a_references"></param>
        public void SetReferences(IEnumerable<VDCContact> a_references)
        {
            // A null or empty sequence detaches the current reference. Its merged fields are
            // cleared from the owner first, and then the list is emptied.
            if (a_references == null || a_references.Count() == 0)
            {
                // remove all references, deleted entries must be cleared later

                this.References.ForEach((VDCContact r) =>
                {
                    // RemoveReferenceData does not remove the item from the list, which is why the
                    // list is cleared right after this loop.
                    this.RemoveReferenceData(r);
                });

                this.m_referenceData.Clear();

                this.OriginalAdapterRefID = null;
                this.OriginalDistinguishedName = null;
            }
            else if (a_references.Count() > 1)
            {
                // Count() enumerates the sequence again, so a lazy sequence runs once per check.
                throw new NotSupportedException(@"Only one reference is supported");
            }
            else
            {
                VDCContact r = a_references.First();
                if (r == null)
                {
                    throw new ArgumentNullException();
                }

                ReferenceItem current = this.m_referenceData.FirstOrDefault();
                // Unlike the other lookups, this one uses Equals. An equal reference returns
                // early, with no owner update, and keeps ReferenceFoundUtc.
                if (current != null && current.Reference.Equals(r))
                {
                    // done nothing, same reference
                    return;
                }

                if (current != null)
                {
                    // we can manually change pre-existing reference
                    this.RemoveReferenceData(current.Reference);
                    this.m_referenceData.Clear();
                }

                this.OriginalAdapterRefID = null;
                // The adapter ID comes from the reference contact's adapterId field. A missing or
                // unparsable value leaves OriginalAdapterRefID null.
                VDCField fieldAdapterRef = r.GetData(@"adapterId");

                ATGuid adapterRef;
                if (fieldAdapterRef != null && ATGuid.TryParse(fieldAdapterRef.Value, out adapterRef))
                {
                    this.OriginalAdapterRefID = adapterRef;
                }

                this.OriginalDistinguishedName = r.DistinguishedName.GetValueOrDefault((String)null);

                // The new item starts without Data; the first AddOrUpdateReferenceData call for it
                // fills Data with a clone.
                this.m_referenceData.Add(new ReferenceItem(r));

                this.ReferenceFoundUtc = DateTime.MinValue;
            }

            VDCContact owner = this.Owner;
            if (owner != null)
            {
                // Runs after both the clearing branch and the single-reference branch, so the
                // owner sees the new adapter reference.
                owner.UpdateOriginalAdapterRef();
            }
        }

        /// <summary>
        /// Merge new contact data into source contact. No effect before initialization of source.
        /// </summary>
        public int AddOrUpdateReferenceData(VDCContact a_reference, VDCContact a_data, bool a_temporaryUpdate)
        {
            // Returns -1 for an unknown reference or deleted data, 0 when nothing changed, and 1
            // after a merge.
            ReferenceItem current = this.m_referenceData.FirstOrDefault(x => (Object)x.Reference == (Object)a_reference);
            if (current == null)
            {
                // reference not found
                return -1;
            }

            if (!a_temporaryUpdate)
            {
                // The stamp is taken before the null-data check, so a non-temporary report of a
                // deleted reference still updates ReferenceFoundUtc.
                this.ReferenceFoundUtc = DateTime.UtcNow;
            }

            if (a_data == null)
            {
                // reference deleted!
                return -1;
            }

            // Lazy filter that drops protected fields. Example: data with fields A, B and C where
            // B is protected leaves A and C.
            IEnumerable<VDCField> fieldsAdd = a_data.Data.Where(f => !this.m_protectedFields.Contains(f.Name));
            if (!fieldsAdd.Any())
            {
                // nothing to merge
                return 0;
            }

            if (current.Data == null)
            {
                // The first merge caches a clone of all of a_data, protected fields included, but
                // only the filtered fields go to the owner below.
                current.Data = a_data.Clone();
            }
            else
            {
                // The observer records what AssignData changes in the cached copy, so that only
                // changed fields go on to the owner.
                using (VDCContactObserver o = new VDCContactObserver(current.Data))
                {
                    current.Data.AssignData(fieldsAdd, true);

                    if (!o.HasChanged)
                    {
                        // Identical data sent a second time changes nothing and returns 0 here,
                        // before the owner is touched.
                        return 0;
                    }

                    // From here on, only the changed fields are passed on. For example, if only A
                    // changed, the owner receives A alone.
                    fieldsAdd = o.ToList();
                }
            }

            VDCContact owner = this.Owner;
            if (owner != null)
            {
                owner.AssignData(fieldsAdd, true);
                // Each merged name is recorded so that RemoveReferenceData can later clear exactly
                // these fields from the owner.
                foreach (VDCField f in fieldsAdd)
                {
                    current.AddMergedField(f.Name);
                }
                owner.UpdateOriginalAdapterRef();
            }

            // With no owner attached, the method still returns 1, but the owner and the
            // merged-name list are untouched.
            return 1;
        }

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="a_reference"></param>
        public void RemoveReferenceData(VDCContact a_reference)
        {
            var owner = this.Owner;

            // Identity match, as in GetReferenceData; an unknown contact is ignored.
            var reference = this.m_referenceData.FirstOrDefault(x => (Object)x.Reference == (Object)a_reference);
            if (reference == null)
            {
                return;
            }

            this.ReferenceFoundUtc = DateTime.MinValue;
            // The item itself stays in the list; only its cached data and merged fields are
            // dropped.
            reference.Data = null;

            if (owner != null)
            {
                // Reads a snapshot of the merged names, so ClearFields runs without holding the
                // item's lock.
                owner.ClearFields(reference.MergedFields, true);
            }

            reference.ClearMergedFields();
        }

        #region IExtension

        public void Attach(VDCContact owner)
        {
            // A second Attach throws, even for the same owner.
            if (this.Owner != null)
            {
                throw new InvalidOperationException(@"Multiple attach of VDCContactReferenceExtension is not allowed");
            }

            this.Owner = owner;
        }

        public void Detach(VDCContact owner)
        {
            // A detach from a contact that is not the owner is ignored.
            if (owner != this.Owner)
            {
                return;
            }

            // Runs on the thread pool after Detach returns. SetReferences(null) runs while Owner
            // is still set, so the merged fields are cleared from that owner before Owner becomes
            // null.
            Task.Run(() =>
            {
                // do this late
                this.SetReferences(null);

                this.Owner = null;
            });
        }

        #endregion

        #region Private

        /// <summary>
        /// Reference data holder class
        /// </summary>
        private class ReferenceItem
        {
            public ReferenceItem(VDCContact a_reference)
            {
                this.Reference = a_reference;
            }

            public VDCContact Reference { get; private set; }
            /// <summary>
            /// Latest reference data, null until the first merge and again after
            /// RemoveReferenceData.
            /// </summary>
            public VDCContact Data { get; set; }

            /// <summary>
            /// Fields copied and active in source from reference
            /// </summary>
            private readonly HashSet<string> m_mergedFields = new HashSet<string>();

            // thread safe access

            public bool HasMergedField(String a_name)
            {
                lock (this.m_mergedFields)
                {
                    return this.m_mergedFields.Contains(a_name);
                }
            }
            public void AddMergedField(String a_name)
            {
                lock (this.m_mergedFields)
                {
                    this.m_mergedFields.Add(a_name);
                }
            }
            public void RemoveMergedField(String a_name)
            {
                lock (this.m_mergedFields)
                {
                    this.m_mergedFields.Remove(a_name);
                }
            }
            public void ClearMergedFields()
            {
                lock (this.m_mergedFields)
                {
                    this.m_mergedFields.Clear();
                }
            }

            /// <summary>
            /// Returns a copy taken under the lock, so callers may enumerate it while other threads
            /// add or remove names.
            /// </summary>
            public List<string> MergedFields
            {
                get
                {
                    lock (this.m_mergedFields)
                    {
                        return this.m_mergedFields.ToList();
                    }
                }
            }
        }

        #endregion

        private readonly HashSet<String> m_protectedFields;
        private static readonly HashSet<String> m_emptyFields = new HashSet<string>();

        private readonly ATThreadSafeList<ReferenceItem> m_referenceData = new ATThreadSafeList<VDCContactReferenceExtension.ReferenceItem>();
    }

    /// <summary>
    /// Extension methods
    /// </summary>
    public static class VDCContactReferenceExtensionMethods
    {
        /// <summary>
        /// A null reference list removes an existing extension. A non-null list goes to
        /// SetReferences on the existing extension, which keeps the protected fields it was created
        /// with. When no extension exists, a non-null list creates and adds one.
        /// </summary>
        public static void AddOrUpdateReferences(this VDCContact a_this, IEnumerable<VDCContact> a_references = null, HashSet<String> a_protectedFields = null)
        {
            VDCContactReferenceExtension x = VDCContactReferenceExtension.Lookup(a_this);
            if (x != null)
            {
                if (a_references == null)
                {
                    a_this.Extensions.Remove(x);
                    return;
                }

                x.SetReferences(a_references);
                return;
            }

            if (a_references != null)
            {
                a_this.Extensions.TryAddExtension(new VDCContactReferenceExtension(a_references, a_protectedFields), true);
            }
        }

        /// <summary>
        /// One shared empty list returned for null contacts and contacts without an extension.
        /// </summary>
        static readonly IEnumerable<VDCContact> m_emptyReferences = new List<VDCContact>();

        /// <summary>
        /// Get all references of a target contact
        /// </summary>
        /// <param name="a_this"></param>
        /// <returns></returns>
        public static IEnumerable<VDCContact> GetReferences(this VDCContact a_this)
        {
            if (a_this == null)
            {
                return VDCContactReferenceExtensionMethods.m_emptyReferences;
            }

            var refInfo = VDCContactReferenceExtension.Lookup(a_this);
            if (refInfo == null)
            {
                return VDCContactReferenceExtensionMethods.m_emptyReferences;
            }

            return refInfo.References;
        }

        /// <summary>
        /// DN from import
        /// </summary>
        /// <param name="a_this"></param>
        /// <returns></returns>
        public static string GetOriginalDistinguishedName(this VDCContact a_this)
        {
            if (a_this == null)
            {
                return null;
            }

            var refInfo = VDCContactReferenceExtension.Lookup(a_this);
            if (refInfo == null)
            {
                return null;
            }

            return refInfo.OriginalDistinguishedName;
        }

        /// <summary>
        /// Returns adapter ref from *any active* reference, or from "adapterId" field of contact
        /// </summary>
        /// <param name="a_this"></param>
        /// <returns></returns>
        public static IVDCAdapter GetOriginalAdapterRef(this VDCContact a_this)
        {
            if (a_this == null)
            {
                return null;
            }

            // Without an extension, the contact's own adapterId field is parsed; a missing or
            // unparsable value gives null.
            var refInfo = VDCContactReferenceExtension.Lookup(a_this);
            if (refInfo == null)
            {
                // fallback
                VDCField fieldAdapterRef = a_this.GetData(@"adapterId");

                ATGuid adapterRef;
                if (fieldAdapterRef != null && ATGuid.TryParse(fieldAdapterRef.Value, out adapterRef))
                {
                    return VDCAdapter.LookupCache(adapterRef);
                }

                return null;
            }

            // With an extension, the contact's own adapterId field is not consulted.
            return refInfo.OriginalAdapterRef;
        }

        /// <summary>
        /// Get reference info, null if contact is not an reference
        /// </summary>
        /// <param name="a_this"></param>
        /// <returns></returns>
        public static VDCContactReferenceExtension GetReferenceInfo(this VDCContact a_this)
        {
            if (a_this == null)
            {
                return null;
            }

            return VDCContactReferenceExtension.Lookup(a_this);
        }
    }

    #endregion
}
