using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts.Internal;
using CALBEREL.Atlas.VDir.Contacts.Reference;
using CALBEREL.Atlas.VDir.Contacts.Telephony;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>Holds a collection of contact-extensions and initializes <see cref="CALBEREL.Atlas.VDir.Contacts.VDCContact.Extensions"/> with this collection.</summary>
    /// <remarks>
    ///     <para>
    ///         The initialization is done when adding contacts, i.e. when calling 
    ///         <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.AddContacts(System.Collections.Generic.IEnumerable{VDCContact},System.Int32,System.Boolean)"/> to add new contacts to the list in property
    ///         <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/>.
    ///     </para>
    ///     <para>
    ///         When the contact-extensions list is updated, the <see cref="CALBEREL.Atlas.VDir.Contacts.VDCContact.Extensions"/> of all <see cref="CALBEREL.Atlas.VDir.Contacts.VDCContact"/> in <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> is automatically updated.
    ///     </para>
    /// </remarks>
    public class ContactExtensionSet : IDisposable
    {
        /// <summary>Unique set-identifier.</summary>
        private static long m_setId = 0;
                
        /// <summary>
        /// Null while the set has no extensions: the constructor skips an empty list, and
        /// AddExtension creates one on demand.
        /// </summary>
        private ATThreadSafeList<IExtension<VDCContact>> m_contactExtensions;
        
        /// <summary>Event-args of the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.OnAdd"/> event.</summary>
        /// <remarks>
        ///     The <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.AddEventArgs.Contacts"/> are added internally before the event is fired.
        /// </remarks>
        public class AddEventArgs : EventArgs
        {
            internal AddEventArgs(IEnumerable<VDCContact> a_contacts, int a_index)
            {
                // Copied, so receivers get a snapshot that later changes to the caller's
                // collection do not affect.
                Contacts = new List<VDCContact>(a_contacts);
                Index = a_index;
            }

            /// <summary>The list of added contacts.</summary>
            public IReadOnlyList<VDCContact> Contacts { get; private set; }

            /// <summary>The list index of the first <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.AddEventArgs.Contacts"/>.</summary>
            public int Index { get; private set; }

            /// <summary>If <i>non-null</i>, event-receivers can decide to enable/disable the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.ContactDataExtension"/>.</summary>
            /// <seealso cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.InternalExtension"/>
            public bool? EnableDynamicExtensions { get; set; }
        }

        /// <summary>Called when contacts are added to the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> collection.</summary>
        public event EventHandler<AddEventArgs> OnAdd;

        /// <summary>Extension-Reference data-lookup table.</summary>
        protected readonly ConcurrentDictionary<VDCFieldUserGuid, ATThreadSafeList<ReferenceLookupItem>> m_lookupReferenceUG;
        
        /// <summary>Extension-Reference data-lookup table.</summary>
        protected readonly ConcurrentDictionary<VDCField, ATThreadSafeList<ReferenceLookupItem>> m_lookupReferenceDN;

        /// <summary>Collection holding a sub-range of contacts before calling <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.FinishAutoSort"/>.</summary>
        /// <remarks>
        ///     If sorting is enabled, the client adds a number of unsorted contacts for a given time
        ///     to the collection <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> (sorted according to the listed sort-mode).
        ///     This collection is filled with contacts from VDir-adapters with a lower priority than
        ///     <see cref="P:CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.AutoSortVDirPriority"/>.<br/>
        ///     <br/>
        ///     If no sorting is configured, this collection is <i>null</i>.
        /// </remarks>
        protected readonly ATThreadSafeList<Tuple<string, bool, VDCContact>> m_autoSort;
        
        /// <summary>Weak reference for the <see cref="P:CALBEREL.Atlas.VDir.Contacts.VDCContact.Extensions"/>.</summary>
        private readonly ContactExtensionSetWeakReference m_weakReference;        

        /// <summary>Managed list of contacts.</summary>
        protected readonly ATObservableCollection<VDCContact> m_contacts = new ATObservableCollection<VDCContact>(true);
        
        /// <summary>
        /// Each set places this marker on the contacts it manages, so a contact shared by several
        /// sets can find the live sets holding it. The owner is held weakly, so the marker alone
        /// does not keep a set reachable.
        /// </summary>
        private class ContactExtensionSetWeakReference : IExtension<VDCContact>
        {
            private static readonly IReadOnlyList<ContactExtensionSet> m_emptyList = (new List<ContactExtensionSet>()).AsReadOnly();

            private readonly WeakReference<ContactExtensionSet> m_owner;

            public ContactExtensionSetWeakReference(ContactExtensionSet a_owner)
            {
                if (a_owner == null)
                    throw new NullReferenceException("a_owner");
                m_owner = new WeakReference<ContactExtensionSet>(a_owner);
            }

            public IReadOnlyList<ContactExtensionSet> FindAll(VDCContact a_contact)
            {
                if (a_contact == null || !a_contact.HasExtensions)
                    return m_emptyList;
                // The list is allocated only when a live owner is found; otherwise the shared
                // empty list is returned.
                var ret = new Lazy<List<ContactExtensionSet>>();
                try
                {
                    Action<ContactExtensionSetWeakReference> fAdd = (c) =>
                    {
                        ContactExtensionSet m;
                        // Sets already collected by the garbage collector are skipped.
                        if (c.m_owner.TryGetTarget(out m))
                            ret.Value.Add(m);
                    };

                    // Any exception while walking the extensions is swallowed, and the sets found
                    // before it are returned.
                    foreach (var r in a_contact.Extensions.FindAll<ContactExtensionSetWeakReference>())
                        fAdd(r);
                }
                catch
                {
                }
                return ret.IsValueCreated ? ret.Value : m_emptyList;
            }

            /// <summary>
            /// The marker keeps no per-contact state, so attaching and detaching do nothing.
            /// </summary>
            public void Attach(VDCContact owner)
            { }

            public void Detach(VDCContact owner)
            { }
        }
        #region *** protected ***
        /// <summary>Detailed logging.</summary>
        protected readonly IATLog Log;
        /// <summary>Minimum priority of adapters not to use <see cref="P:CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.AutoSortVDirPriority"/>.</summary>
        /// <remarks>
        ///     <i>Externally overridable</i>, call before activating the set!<br/>
        ///     <br/>
        ///     The default is <i>0</i>.
        /// </remarks>
        protected virtual int AutoSortVDirPriority { get { return 0; } }
        #endregion // *** protected ***
        #region *** private ***
        /// <summary>Logging-source identifier.</summary>
        private readonly string m_logSource;
        /// <summary>Disposed detection.</summary>
        private bool m_disposed = false;
        /// <summary>Position in the <see cref="ContactExtensionSet.Contacts"/> list after calling <see cref="ContactExtensionSet.FinishAutoSort"/>.</summary>
        protected int m_sortIndex0 = -1;
        #endregion // *** private ***
        #region *** constructors ***

        /// <summary>Creates an new contact-extension-set.</summary>
        /// <param name="a_contactExtensions">Extension-list.<br/>Does <i>not</i> include <paramref name="a_telephonyExtension"/>.</param>
        /// <param name="a_telephonyExtension">Specialized telephony-extension registered within <see cref="CALBEREL.Atlas.VDir.Contacts.VDCContact.CallNumber1"/> through <see cref="CALBEREL.Atlas.VDir.Contacts.VDCContact.CallNumber4"/>.</param>
        /// <param name="a_hideReferences">Disable the display of <see cref="CALBEREL.Atlas.VDir.Contacts.VDCContactExtensionTypes.Reference"/>s.</param>
        /// <param name="a_sortMode">The sort mode configured for this extension-set.</param>
        /// <param name="a_log">Optional reference to show individual error-details.</param>
        public ContactExtensionSet(IReadOnlyList<IExtension<VDCContact>> a_contactExtensions = null, TelephonyFieldExtension a_telephonyExtension = null, bool a_hideReferences = true, ContactSortMode a_sortMode = ContactSortMode.Off, IATLog a_log = null)
        {
            // Interlocked keeps ids unique across threads; the first set gets 1.
            Id = Interlocked.Increment(ref m_setId);
            
            // Uses the runtime type name, so the first set gives "ContactExtensionSet(1)" and a
            // derived type logs under its own name.
            m_logSource = string.Concat(GetType().Name, "(", Id, ")");
            Log = new ATLogSourceHelper(a_log, () => m_logSource);

            Contacts = new ATReadOnlyObservableCollection<VDCContact>(m_contacts);
            
            m_weakReference = new ContactExtensionSetWeakReference(this);

            if (a_contactExtensions != null && a_contactExtensions.Count > 0)
                m_contactExtensions = new ATThreadSafeList<IExtension<VDCContact>>(a_contactExtensions);
            
            if (a_telephonyExtension != null)
            {
                // Registers the telephony extension once for each call-number field. It is
                // appended after the caller's extensions.
                InternalExtension = new VDCContactInternalExtension();
                VDCFields.CallNumberFields.ToList().ForEach(x => InternalExtension.AddFieldExtension(a_telephonyExtension, x.Name));
                if (m_contactExtensions == null)
                    m_contactExtensions = new ATThreadSafeList<IExtension<VDCContact>>();
                m_contactExtensions.Add(InternalExtension);
             }
            
            HideReferences = a_hideReferences;
            // The lookup tables exist only when references are hidden. AddReferenceContact uses
            // them without null checks and is called only from AddContacts under HideReferences.
            if (a_hideReferences)
            {
                m_lookupReferenceUG = new ConcurrentDictionary<VDCFieldUserGuid, ATThreadSafeList<ReferenceLookupItem>>();
                m_lookupReferenceDN = new ConcurrentDictionary<VDCField, ATThreadSafeList<ReferenceLookupItem>>();
            }

            SortMode = a_sortMode;
            // m_autoSort is non-null exactly in Auto mode, and every auto-sort step tests it
            // rather than SortMode.
            if (a_sortMode == ContactSortMode.Auto)
                m_autoSort = new ATThreadSafeList<Tuple<string, bool, VDCContact>>();

            Log.TRACE(() => string.Format("Created {0}: HideReferences={1}, SortMode={2}", m_logSource, HideReferences, SortMode));
        }
        #endregion // *** constructors ***
        #region *** properties ***
        /// <summary>Unique set-identifier.</summary>
        public long Id { get; }
        
        /// <summary>Full list of contacts.</summary>
        /// <remarks>
        ///     The adding and removing of contacts from this collection is managed by this object.
        /// </remarks>
        public ATReadOnlyObservableCollection<VDCContact> Contacts { get; private set; }
        
        /// <summary>Remove all contacts and reset the lookup-tables and the auto-sort state.</summary>
        public void Clear()
        {
            Clear(true);
        }
        
        /// <summary>Number of contacts.</summary>
        public int Count { get { return m_disposed ? 0 : m_contacts.Count; } }
        
        /// <summary><i>true</i> to notify registered search-progress-listeners.</summary>
        public bool IsObservable { get; set; }
        
        /// <summary>Remove a contact-extension from the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.ContactExtensions"/> list.</summary>
        /// <remarks>
        ///     If the extension is successfully removed, all contacts in <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> are
        ///     automatically updated.
        /// </remarks>
        /// <param name="a_extension">Extension to remove.</param>
        /// <returns><i>true</i> if the extension was removed.</returns>
        public virtual bool RemoveExtension(IExtension<VDCContact> a_extension)
        {
            try
            {
                if (m_disposed)
                    return false;
                if (a_extension == null)
                    return false;
                if (m_contactExtensions != null && m_contactExtensions.Remove(a_extension))
                {
                    m_contacts.ForEach(c => RemoveContactExtension(c, a_extension));
                    // Clearing the reference lets a later AddExtension adopt another internal
                    // extension.
                    if (a_extension == InternalExtension)
                        InternalExtension = null;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                throw;
            }
        }

        /// <summary>Add a contact-extension to the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.ContactExtensions"/> list.</summary>
        /// <remarks>
        ///     If the extension is successfully added, all contacts in <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> are
        ///     automatically updated.
        /// </remarks>
        /// <param name="a_extension">Extension to add.</param>
        /// <returns><i>true</i> if the extension was added.</returns>
        public virtual bool AddExtension(IExtension<VDCContact> a_extension)
        {
            try
            {
                if (m_disposed)
                    return false;
                if (a_extension == null)
                    return false;
                if (m_contactExtensions == null)
                    Interlocked.CompareExchange(ref m_contactExtensions, new ATThreadSafeList<IExtension<VDCContact>>(), null);
                if (m_contactExtensions.TryAdd(a_extension))
                {
                    m_contacts.ForEach(c => AddContactExtension(c, a_extension));
                    // The first VDCContactInternalExtension added while none is set becomes the
                    // internal extension.
                    if (InternalExtension == null)
                        InternalExtension = a_extension as VDCContactInternalExtension;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                throw;
            }
        }

        /// <summary>Clear the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.ContactExtensions"/> list.</summary>
        /// <remarks>
        ///     If <see cref="P:CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.InternalExtension"/> is <i>true</i>, it is also removed from
        ///     the list. If that extension is successfull removed, all contacts in <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> are
        ///     automatically updated.
        /// </remarks>
        public void ClearExtensions()
        {
            try
            {
                if (m_disposed)
                    return;
                if (m_contactExtensions == null)
                    return;
                // Works on a copy because RemoveExtension removes from m_contactExtensions during
                // the walk. Each removal also detaches the extension from every listed contact.
                m_contactExtensions.ToList().ForEach(e => RemoveExtension(e));
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                throw;
            }
        }
        
        /// <summary>Number of managed extensions.</summary>
        public int CountExtensions { get { return m_contactExtensions?.Count ?? 0; } }

        /// <summary>Compare managed extensions.</summary>
        /// <param name="a_other">Extension-Set to compare.</param>
        /// <returns><i>true</i> if the set holds extensions of the same type.</returns>
        public bool CompareExtensions(ContactExtensionSet a_other)
        {
            if (a_other == null)
                return false;
            if (a_other == this)
                return true;
            int count = m_contactExtensions?.Count ?? 0;
            if (count != (a_other.m_contactExtensions?.Count ?? 0))
                return false;
            if (count == 0)
                return true;
            foreach (var e1 in m_contactExtensions.ToList())
            {
                // An extension matches when the other set holds the same instance or any extension
                // of the same type. With equal counts, that is taken as the same configuration.
                if (!a_other.m_contactExtensions.Contains(e1) &&
                    !a_other.m_contactExtensions.Any(e => e.GetType() == e1.GetType()))
                    return false;
            }
            return true;
        }

        internal VDCContactInternalExtension InternalExtension { get; set; }
        
        internal bool HideReferences { get; private set; }
        #endregion // *** properties ***
        #region *** methods ***

        /// <summary>Rebuild cached sort-array.</summary>
        /// <returns>False in case of an error.</returns>
        /// <remarks>
        ///     The function does nothing if <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Sorting"/> is disabled.<br/>
        ///     <br/>
        ///     <i>Internal: This function must be unsingly "defaulted" in <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.AddContacts"/>!</i>
        /// </remarks>
        public bool FinishAutoSort()
        {
            try
            {
                var autoSort = m_autoSort;
                // Null means the sort mode is not Auto. This is the only case that returns false;
                // errors are rethrown.
                if (autoSort == null)
                {
                    Log.TRACE("skipped: autoSort=<null>");
                    return false;
                }

                // Runs once per search. m_sortIndex0 stays set until Clear(true) resets it to -1,
                // so later calls only log and return true.
                if (m_sortIndex0 == -1)
                {
                    // This is the list length once the buffered contacts are added. For example, 3
                    // listed plus 5 buffered gives 8. Every later contact of this search is placed
                    // at or behind this index.
                    m_sortIndex0 = autoSort.Count + m_contacts.Count;
                    Log.TRACE(() => string.Format("contacts={0}, autoSort={1}, sortIndex0={2}", m_contacts.Count, autoSort.Count, m_sortIndex0));
                    if (autoSort.Count > 0)
                    {
                        // short-wait: to ensure that the first contacts up to now are ready and sorted...

                        autoSort.Sort(AutoSortComparer.Instance);
                        
                        var contacts = autoSort.Select(x => x.Item3).ToList();
                        // Extensions are attached before the insert so OnAdd receivers see them.
                        // They are detached again if AddRange fails.
                        contacts.ForEach(c => AddContactExtensions(c, m_contactExtensions));
                        
                        int insertPosition = 0;
                        if (!m_contacts.AddRange(contacts, out insertPosition))
                        {
                            insertPosition = -1;
                            Log.WARNING(() => string.Format("AddRange failed: contacts={0}, autoSort={1}, sortIndex0={2}", m_contacts.Count, autoSort.Count, m_sortIndex0));
                            contacts.ForEach(c => RemoveContactExtensions(c, m_contactExtensions));
                        }
                        
                        // Only buffered contacts whose caller asked for OnAdd are reported. They
                        // go out together in one event, at the position AddRange left in
                        // insertPosition.
                        contacts = autoSort.Where(x => x.Item2).Select(x => x.Item3).ToList();
                        if (contacts.Count > 0)
                        {
                            ATCSServices.SaveInvoke(OnAdd, this, () =>
                                new AddEventArgs(contacts, insertPosition));
                        }

                        // The emptied buffer is reused by AddContacts as the sorted cache of keys
                        // placed behind m_sortIndex0. It must be cleared here, not replaced.
                        autoSort.Clear();
                        Log.TRACE(() => string.Format("done: contacts={0}, insertPosition={1}", m_contacts.Count, insertPosition));
                    }
                }
                else
                {
                    Log.TRACE(() => string.Format("skipped: sortIndex0={0}", m_sortIndex0));
                }
                // Returns true whenever auto-sort is configured, even if the flush already
                // happened. FinishSearch relies on this to rebuild its response from Contacts.
                return true;
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                throw;
            }
        }

        /// <summary>Add a contact to the list of results.</summary>
        /// <param name="a_contact">Contact to add.</param>
        /// <param name="a_insertPosition">Position to add the contact to the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/>. '-1' to add at the end.</param>
        /// <param name="a_fireEvent"><i>true</i> to call <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.OnAdd"/> to notify all registered listeners. 
        /// This must be done externally if this function is called without a-priory sorting such as if sorting is configured through <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet"/>.
        /// </param>
        /// <returns><i>true</i> if the contact was added to the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> list.</returns>
        /// <remarks>
        ///     This is an optional functionality! The client can also manage his own list.<br/>
        ///     <br/>
        ///     Only contacts in the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> list will automatically get updated
        ///     when the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.ContactExtensions"/> are changing.
        /// </remarks>
        public bool AddContact(VDCContact a_contact, int a_insertPosition = -1, bool a_fireEvent = true)
        {
            if (m_disposed || a_contact == null)
                return false;
            // Duplicates are rejected only here; AddContacts itself does not check.
            if (m_contacts.Contains(a_contact))
                return false;
            AddContacts(new List<VDCContact> { a_contact }, a_insertPosition, a_fireEvent);
            return true;
        }

        /// <summary>Add a list of contacts to the list of results.</summary>
        /// <param name="a_contacts">Collection of contacts to add.</param>
        /// <param name="a_insertPosition">Position to add the contact to the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/>. '-1' to add at the end.</param>
        /// <param name="a_fireEvent"><i>true</i> to call <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.OnAdd"/> to notify all registered listeners. 
        /// This must be done externally if this function is called without a-priory sorting such as if sorting is configured through <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet"/>.
        /// </param>
        /// <remarks>
        ///     This is an optional functionality! The client can also manage his own list.<br/>
        ///     <br/>
        ///     Only contacts in the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> list will automatically get updated
        ///     when the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.ContactExtensions"/> are changing.
        /// </remarks>
        public void AddContacts(IEnumerable<VDCContact> a_contacts, int a_insertPosition = -1, bool a_fireEvent = true)
        {
            try
            {
                // a_contacts is enumerated several times below (extensions, insert, event args). A
                // deferred sequence is therefore evaluated once per pass unless HideReferences has
                // already replaced it with a list.
                if (m_disposed || a_contacts == null)
                    return;

                // access reference-contacts concurrently...

                if (HideReferences)
                {
                    // The list is created only when a contact is kept. If none is kept, including
                    // for empty input, the call returns without inserting anything or firing
                    // OnAdd.
                    var add = new Lazy<List<VDCContact>>(() => new List<VDCContact>());
                    
                    // contact-reference-extension...

                    a_contacts.ForEach(c =>
                    {
                        var rres = AddReferenceContact(c, false);
                        // Contacts that only supply data to a reference owner are merged into that
                        // owner and left out of the list.
                        if (rres != ReferenceResult.ReferenceData)
                            add.Value.Add(c);
                    });

                    // no copy, no additional references?...
                    
                    if (!add.IsValueCreated)
                        return;

                    // store copy, submit delta...

                    a_contacts = add.Value;
                }

                var autoSort = m_autoSort;
                if (autoSort != null)
                {
                    foreach (var c in a_contacts)
                    {
                        // reset auto-index: new search incoming...

                        a_insertPosition = -1;
                        bool insertPointDefined = false;
                        // Before the first flush, contacts from the Temporary or Unknown adapter
                        // are appended at the current end. They are neither buffered nor allowed
                        // to end the buffering phase.
                        if (m_sortIndex0 == -1)
                        {
                            // first contact: appear at end of list...

                            if (c.AdapterRef.Id == VDCAdapter.Temporary.Id || c.AdapterRef.Id == VDCAdapter.Unknown.Id)
                            {
                                a_insertPosition = m_contacts.Count;
                                insertPointDefined = true;
                            }
                        }

                        // special sort-order: active interactions, xpa, xpc...

                        if (!insertPointDefined &&
                            ((c.AdapterRef.Provider == VDCProvider.VDir && c.AdapterRef.Priority >= AutoSortVDirPriority) ||
                            (c.AdapterRef.Id == VDCAdapter.WellKnownRoster.Id ||
                             c.AdapterRef.Provider == VDCProvider.Telephony)))
                        {
                            // This covers VDir contacts at or above AutoSortVDirPriority, roster
                            // contacts and telephony contacts. They are buffered only until the
                            // first flush; afterwards they take the same sorted path as every
                            // other contact.
                            if (m_sortIndex0 == -1) // else: search done, new search incoming...
                            {
                                autoSort.Add(Tuple.Create(BuildSortString(c), a_fireEvent, c));
                                continue;
                            }
                        }
                        
                        // short-wait: first positions ready...

                        if (a_insertPosition == -1)
                        {
                            // finish auto-sort...

                            FinishAutoSort();

                            // search default position...

                            var lt = Tuple.Create(BuildSortString(c), a_fireEvent, c);
                            // Any other contact ends the buffering phase, since FinishAutoSort
                            // does nothing after its first run. Its position is just after the
                            // last cached key that compares less or equal, so equal keys keep
                            // their arrival order. It is 0 when every cached key is greater.
                            a_insertPosition = 0;
                            for (int ii = autoSort.Count - 1; ii >= 0; ii--)
                            {
                                if (AutoSortComparer.Instance.Compare(lt, autoSort[ii]) >= 0)
                                {
                                    a_insertPosition = ii + 1;
                                    break;
                                }
                            }

                            // add to cached auto-sort...

                            autoSort.Insert(a_insertPosition, lt);
                            // Turns the cache index into a list index. With m_sortIndex0 = 8 and a
                            // key falling between the two cached keys (cache index 1), the contact
                            // goes to position 9 in Contacts.
                            a_insertPosition += m_sortIndex0;
                        }

                        // add sets/extensions...

                        AddContactExtensions(c, m_contactExtensions);
                        
                        // add to result-list...

                        if (!m_contacts.TryInsert(a_insertPosition, c))
                        {
                            RemoveContactExtensions(c, m_contactExtensions);
                            // A failed insert detaches the extensions and stops the loop. The
                            // remaining contacts of this call are then neither listed nor
                            // reported.
                            break;
                        }

                        // fire event...

                        if (a_fireEvent)
                        {
                            ATCSServices.SaveInvoke(OnAdd, this, () =>
                                new AddEventArgs(new List<VDCContact> { c }, a_insertPosition));
                        }
                    }
                    // The auto-sort path never reaches the range insert below.
                    return;
                }
 
                // add sets/extensions...

                a_contacts.ForEach(c => AddContactExtensions(c, m_contactExtensions));

                // add to result-list...
                
                if (a_insertPosition < 0 ||
                    !m_contacts.TryInsertRange(a_insertPosition, a_contacts))
                {
                    // Reached when no position was given or the positioned insert failed. The
                    // value AddRange leaves in a_insertPosition is the Index reported by OnAdd.
                    if (!m_contacts.AddRange(a_contacts, out a_insertPosition))
                    {
                        // A failed add detaches the extensions again and fires no event.
                        a_contacts.ForEach(c => RemoveContactExtensions(c, m_contactExtensions));
                        return;
                    }
                }

                // fire event...

                if (a_fireEvent)
                {
                    ATCSServices.SaveInvoke(OnAdd, this, () =>
                        new AddEventArgs(a_contacts, a_insertPosition));
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                throw;
            }
        }

        /// <summary>Remove a contact from the list of results.</summary>
        /// <param name="a_contact">Contact to remove.</param>
        /// <returns><i>true</i> if the contact was removed from the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/> list.</returns>
        /// <remarks>
        ///     This is an optional functionality! The client can also manage his own list.
        /// </remarks>
        public bool RemoveContact(VDCContact a_contact)
        {
            try
            {
                // Matches by reference; extensions are detached only when the contact was found.
                var contact = m_contacts.TryRemove(c => c == a_contact);
                if (contact == null)
                    return false;
                RemoveContactExtensions(contact, m_contactExtensions);
                return true;
            }
            catch (Exception e)
            {
                Log.ERROR(e);
                throw;
            }
        }

        /// <summary>Build the auto-sort key for the specified display-name.</summary>
        /// <param name="a_displayName">Name to process.</param>
        /// <returns>Modified display-name.</returns>
        public static string BuildSortStringForDisplayName(string a_displayName)
        {
            if (a_displayName == null)
                return a_displayName;
            a_displayName = a_displayName.Trim();
            var p = a_displayName.LastIndexOf(' ');
            if (p > 0)
                a_displayName = a_displayName.Substring(p + 1) + a_displayName.Substring(0, p - 1);
            return a_displayName.Replace(",", "").Replace(" ", "");
        }

        /// <summary>Build the auto-sort key for the specified contact.</summary>
        /// <param name="a_contact">Contact to process.</param>
        /// <returns>Sort-key.</returns>
        public static string BuildSortString(VDCContact a_contact)
        {
            if (a_contact == null)
                return null;

            // Name comes first. Only if it is empty does the key fall back to the display-name
            // key, then the first name, then the e-mail address. The first name is appended only
            // after a non-empty Name.
            var ret = new StringBuilder(a_contact.Name.GetValueOrDefault());
            if (ret.Length == 0)
            {
                ret.Append(BuildSortStringForDisplayName(a_contact.DisplayName.GetValueOrDefault()));
                if (ret.Length == 0)
                {
                    ret.Append(a_contact.FirstName.GetValueOrDefault());
                    if (ret.Length == 0)
                    {
                        var email = a_contact.EMail1.GetValueOrDefault(ATUri.Empty);
                        if (email != null)
                            ret.Append(email.Value);
                    }
                }
            }
            else
            {
                ret.Append(a_contact.FirstName.GetValueOrDefault());
            }
            
            if (ret.Length == 0)
            {
                // Without any name or e-mail, the key becomes the X run plus the distinguished
                // name. Such contacts sort after names beginning with letters before X.
                ret.Append("XXXXXXXXXXXXXXXXXXXXXXXXXXX");
                ret.Append(a_contact.DistinguishedName.GetValueOrDefault());
            }
            else
            {
                ret.Append(a_contact.Company.GetValueOrDefault());
                ret.Append(a_contact.Department.GetValueOrDefault());
            }

            string sortPrefix = a_contact.SortPrefix.GetValueOrDefault();
            // The prefix leads every key, so a prefix such as "1" sorts a contact ahead of ones
            // using the default "5". For example, Name "Miller", FirstName "Anna" and Department
            // "Sales" with no company or prefix give "5MillerAnnaSales".
            if (string.IsNullOrWhiteSpace(sortPrefix))
                sortPrefix = "5";
            ret.Insert(0, sortPrefix);

            return ret.ToString();
        }
        
        /// <summary>Flags if the model is using auto/smart-sorting.</summary>
        internal ContactSortMode SortMode { get; private set; }
        
        /// <summary>Clear all cached contact-extensions and manage all contacts within <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.Contacts"/>.</summary>
        /// <param name="a_disposing"><i>true</i> to clear lookup references and sort-index-0.</param>
        /// <param name="a_checkDisposed">Check if the set is already disposed.</param>
        private void Clear(bool a_disposing, bool a_checkDisposed = true)
        {
            if (a_checkDisposed && m_disposed)
                return;
            
            Log.TRACE(() => string.Format("Clear: Enter, disposing={0}", a_disposing));
            try
            {
                m_contacts.Swap().ForEach(c => RemoveContactExtensions(c, m_contactExtensions));
            }
            catch (Exception e)
            {
                // Logged and not rethrown, so the reset below still runs, also during disposal.
                Log.ERROR(e);
            }
            // The finalizer passes false: contacts are still detached, but the lookup tables and
            // sort state are left as they are.
            if (a_disposing)
            {
                m_lookupReferenceUG?.Clear();
                m_lookupReferenceDN?.Clear();
                m_autoSort?.Clear();
                // -1 reopens the buffering phase for the next search.
                m_sortIndex0 = -1;
            }
            Log.TRACE(() => "Clear: Exit");
        }

        /// <summary>Check if the specified extension is active in this set.</summary>
        /// <param name="a_extension">Extension to check.</param>
        /// <returns><i>true</i> if the extension is active.</returns>
        private bool IsActiveExtension(IExtension<VDCContact> a_extension)
        {
            if (a_extension == null || m_contactExtensions == null)
                return false;
            return m_contactExtensions.Contains(a_extension);
        }

        /// <summary>Read-only empty extension collection.</summary>
        private static readonly IReadOnlyList<IExtension<VDCContact>> EmptyExtensions = (new List<IExtension<VDCContact>>()).AsReadOnly();

        /// <summary>Filter all extensions currently active in other sets.</summary>
        /// <param name="a_extensions">Extensions to filter.</param>
        /// <returns>Extensions currently removed from all sets.</returns>
        private IReadOnlyList<IExtension<VDCContact>> FilterActiveExtensions(IReadOnlyList<IExtension<VDCContact>> a_extensions)
        {
            if (a_extensions == null || a_extensions.Count == 0 || a_extensions == m_contactExtensions)
                return EmptyExtensions;
            if (m_contactExtensions == null)
                return a_extensions;
            var l = a_extensions.Except(m_contactExtensions);
            if (!l.Any())
                return EmptyExtensions;
            return l.ToList();
        }
        
        /// <summary>Remove the specified contact-extensions from the specified contact.</summary>
        /// <param name="a_contact">Contact to update.</param>
        /// <param name="a_extensions">Extensions to clear in the contact.</param>
        private void RemoveContactExtensions(VDCContact a_contact, IReadOnlyList<IExtension<VDCContact>> a_extensions)
        {
            if (a_extensions == null || a_extensions.Count == 0)
                return;
            if (a_contact == null || !a_contact.HasExtensions)
                return;

            // This set's marker is removed first so that FindAll below returns only the other live
            // sets still holding the contact. If the marker is absent, this set does not manage
            // the contact and its extensions are left alone.
            if (!a_contact.Extensions.Remove(m_weakReference))
                return; // different ContactExtensionSet or disposed...

            // Each other set drops from the candidates the extensions it still uses. A shared
            // extension therefore stays on the contact until the last set holding it lets go.
            m_weakReference.FindAll(a_contact).ForEach(x =>
            {
                a_extensions = x.FilterActiveExtensions(a_extensions);
            });
            a_extensions.ForEach(e => a_contact.Extensions.Remove(e));
        }
        
        /// <summary>Remove the specified extension from the specified contact.</summary>
        /// <param name="a_contact">Contact to update.</param>
        /// <param name="a_extension">Extension to remove from the contact.</param>
        private void RemoveContactExtension(VDCContact a_contact, IExtension<VDCContact> a_extension)
        {
            if (a_contact == null || !a_contact.HasExtensions || a_extension == null)
                return;

            if (!a_contact.Extensions.Contains(m_weakReference))
                return; // different ContactExtensionSet or disposed...

            // Same rule for a single extension: it stays while any other live set holding the
            // contact still lists it.
            if (m_weakReference.FindAll(a_contact).Any(x => x.IsActiveExtension(a_extension)))
                return; // other set is using the same extension...

            a_contact.Extensions.Remove(a_extension);
        }
        
        /// <summary>Add the specified contact-extensions to the specified contact.</summary>
        /// <param name="a_contact">Contact to update.</param>
        /// <param name="a_extensions">Extensions to add to the contact.</param>
        private void AddContactExtensions(VDCContact a_contact, IReadOnlyList<IExtension<VDCContact>> a_extensions)
        {
            // With no extensions nothing is attached, not even the marker. AddContactExtension
            // adds the marker later, together with the first extension.
            if (a_extensions == null || a_extensions.Count == 0)
                return;
            if (a_contact == null)
                return;

            a_contact.Extensions.TryAddExtension(m_weakReference, false);
            a_extensions.ForEach(e => a_contact.Extensions.TryAddExtension(e, false));
        }

        /// <summary>Add the specified extension to the specified contact.</summary>
        /// <param name="a_contact">Contact to update.</param>
        /// <param name="a_extension">Extension to add to the contact.</param>
        private void AddContactExtension(VDCContact a_contact, IExtension<VDCContact> a_extension)
        {
            if (a_contact == null)
                return;

            a_contact.Extensions.TryAddExtension(m_weakReference, false);
            a_contact.Extensions.TryAddExtension(a_extension, false);
        }
        
        /// <summary>Convert a progress-notifier into a <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.ProgressWrapper"/>.</summary>
        /// <param name="a_progress">Client notifier.</param>
        /// <returns>This-set identifier of the wrapper. <i>null</i> if not a wrapper.</returns>
        internal static long? TryGetSetId(IProgress<IReadOnlyList<VDCContact>> a_progress)
        {
            // Only wrappers carry a set id; any other notifier gives null.
            var pr = a_progress as ProgressWrapper;
            return pr != null ? (long?)pr.Root.Id : null;
        }

        /// <summary>Create a progress wrapper if the set is observable or a client notifier is given.</summary>
        /// <param name="a_progress">Client notifier.</param>
        /// <returns>The wrapper, <i>null</i> if not required.</returns>
        protected ProgressWrapper AutoCreateProgressWrapper(IProgress<IReadOnlyList<VDCContact>> a_progress)
        {
            // Without a wrapper, FinishSearch adds the contacts at the end. With one, contacts are
            // added during progress only when IsObservable is set.
            if (!IsObservable && a_progress == null)
                return null;
            return new ProgressWrapper(this, IsObservable, a_progress);
        }

        /// <summary>Complete a search: add unreported contacts, finish auto-sorting and validate the result.</summary>
        /// <param name="a_response">Search-response, <i>null</i> if canceled.</param>
        /// <param name="a_wrapper">Progress wrapper used during the search, <i>null</i> if none.</param>
        /// <param name="a_cancellationToken">Optional cancellation of the search.</param>
        /// <returns>The final search-response.</returns>
        protected VDCSearchResponse FinishSearch(VDCSearchResponse a_response, ProgressWrapper a_wrapper, CancellationToken? a_cancellationToken)
        {
            // A null response is treated as canceled.
            if (a_response == null)
                a_response = VDCSearchResponse.Canceled;
            var ret = a_response;
            // Without a wrapper nothing was added during the search, so the contacts are added
            // now, each firing its own OnAdd.
            if (a_wrapper == null)
            {
                foreach (var c in a_response.Contacts)
                    AddContact(c);
            }
            // With auto-sort, the returned contacts are replaced by the full list in its final
            // order, and the response's extensions move to the new response.
            if (FinishAutoSort())
            {
                ret = new VDCSearchResponse(a_response.State, m_contacts.ToList(), a_response.ProviderMessages, a_response.AdapterMessages);
                if (a_response.HasExtensions)
                    a_response.Extensions.MoveTo(ret.Extensions);
            }
            // If the incoming response had contacts but the result or the list is empty, the
            // search is reported as an error unless it was canceled or had already failed. For
            // example, 12 contacts in and an empty list out is an error.
            if ((ret.Contacts.Count == 0 || m_contacts.Count == 0) && a_response.Contacts.Count != 0)
            {
                bool canceled = a_cancellationToken?.IsCancellationRequested ?? false;
                if (!canceled && ret.State != VDCSearchState.Error)
                {
                    var retIn = ret;
                    ret = new VDCSearchResponse(VDCSearchState.Error, ret.Contacts, null,
                        a_wrapper == null ? "Invalid state of search-result" : "Invalid state of search-result (progress failed!)");
                    Log.ERROR(() => string.Format("response-in={0}/{1}, response-out={2}/{3}, list={4}: {5}",
                        a_response.State, a_response.Contacts.Count, retIn.State, retIn.Contacts.Count, m_contacts.Count, ret));
                }
            }
            return ret;
        }

        /// <summary>Progress wrapper to add running search-results to the result-collection.</summary>
        protected class ProgressWrapper : IProgress<IReadOnlyList<VDCContact>>
        {
            /// <summary>Owner of this search.</summary>
            internal readonly ContactExtensionSet Root;
            /// <summary>Original progress-reporter.</summary>
            private readonly IProgress<IReadOnlyList<VDCContact>> Target;
            /// <summary>true to automatically add contacts to the result-collection.</summary>
            private readonly bool m_addContacts;
            /// <summary>Reporter-synchronization.</summary>
            private readonly object m_syncProgress = new object();

            /// <summary>Create a search-progress.</summary>
            /// <param name="a_root">This-set to modify.</param>
            /// <param name="a_addContacts">true to automatically add contacts to the result-collection.</param>
            /// <param name="a_target">Original progress-reporter.</param>
            /// <exception cref="T:System.ArgumentNullException"><paramref name="a_root" /> is <i>null</i>.</exception>
            public ProgressWrapper(ContactExtensionSet a_root, bool a_addContacts, IProgress<IReadOnlyList<VDCContact>> a_target)
            {
                Root = a_root ?? throw new ArgumentNullException("a_root");
                m_addContacts = a_addContacts;
                Target = a_target;
            }
            
            /// <summary>Handle a search-result.</summary>
            /// <param name="value">Search-result to forward.</param>
            public void Report(IReadOnlyList<VDCContact> value)
            {
                // The lock keeps reports from concurrent sources from interleaving. Contacts are
                // added before the client is notified, so the client already finds them in
                // Contacts. Each step catches its own exceptions, so one failing does not skip the
                // other.
                lock (m_syncProgress)
                {
                    if (m_addContacts)
                    {
                        try
                        {
                            Root.AddContacts(value);
                        }
                        catch (Exception e)
                        {
                            Root.Log.ERROR(e);
                        }
                    }
                    if (Target != null)
                    {
                        try
                        {
                            Target.Report(value);
                        }
                        catch (Exception e)
                        {
                            Root.Log.ERROR(e);
                        }
                    }
                }
            }
        }

        /// <summary>Compare sort-keys.</summary>
        /// <remarks>
        ///     Item1: <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.BuildSortString"/>;
        ///     Item2: <i>true</i> if the <see cref="CALBEREL.Atlas.VDir.Contacts.ContactExtensionSet.OnAdd"/> event should be fired.
        /// </remarks>
        private class AutoSortComparer : IComparer<Tuple<string,bool,VDCContact>>
        {
            public static readonly AutoSortComparer Instance = new AutoSortComparer();
            public int Compare(Tuple<string, bool, VDCContact> x, Tuple<string, bool, VDCContact> y)
            {
                // Case-insensitive comparison of the sort key only; the event flag and the contact
                // do not affect the order.
                return string.Compare(x.Item1, y.Item1, true);
            }
        }
        #region *** Internal Contact-Reference Functionality ***
        protected enum ReferenceResult
        {
            Unknown = 0,
            ReferenceOwner,
            ReferenceData,
        }

        /// <summary>Item in the reference-lookup table.</summary>
        protected class ReferenceLookupItem
        {
            /// <summary>How to access/evaluate reference-data.</summary>
            public VDCContactReferenceExtension Extension { get; private set; }
            /// <summary>Instance to update.</summary>
            public VDCContact Reference { get; private set; }
            /// <summary>The UTC-time the data was loaded.</summary>
            public DateTime ReferenceFoundUtc { get; private set; }
            public bool ReferenceDataValid { get; private set; }

            public ReferenceLookupItem(VDCContactReferenceExtension a_extension, VDCContact a_reference)
            {
                Extension = a_extension;
                Reference = a_reference;
                ReferenceFoundUtc = a_extension.ReferenceFoundUtc;
                // MinValue means the data has never been loaded.
                ReferenceDataValid = ReferenceFoundUtc != DateTime.MinValue;
            }

            /// <summary>Auto-Update required by utc-date-time comparison.</summary>
            /// <param name="a_searchConfigUtc">Minimum UTC-time to update.</param>
            /// <returns>true to auto-update/search-for data.</returns>
            public bool NeedsUpdate(DateTime a_searchConfigUtc)
            {
                // A newer search configuration always forces an update. Otherwise valid data is
                // never updated, and unvalidated data is refreshed once older than 30 minutes:
                // found at 10:00, it is due after 10:30.
                if (a_searchConfigUtc > ReferenceFoundUtc)
                    return true;

                if (ReferenceDataValid)
                    return false;

                return DateTime.UtcNow - TimeSpan.FromMinutes(30) > ReferenceFoundUtc;
            }
            
            /// <summary>Update internal data, set-time.</summary>
            /// <param name="a_data">Data for the reference.</param>
            /// <param name="a_temporaryUpdate">true for a temporary update that does not mark the data as valid.</param>
            public void AddOrUpdateReferenceData(VDCContact a_data, bool a_temporaryUpdate)
            {
                // A result of 0 or more counts as success and restamps the time. A temporary
                // update leaves ReferenceDataValid as it was.
                if (Extension.AddOrUpdateReferenceData(Reference, a_data, a_temporaryUpdate) >= 0)
                {
                    ReferenceFoundUtc = DateTime.UtcNow;
                    if (!a_temporaryUpdate)
                        ReferenceDataValid = true;
                }
            }
        }

        /// <summary>Add a contact to the temporary/cached lookup-table.</summary>
        /// <param name="a_contact">Contact to process.</param>
        /// <param name="a_addDataOnly">No copy, only internal data-processing.</param>
        /// <returns>Whether the contact is a reference-owner, reference-data or neither.</returns>
        protected ReferenceResult AddReferenceContact(VDCContact a_contact, bool a_addDataOnly)
        {
            if (m_disposed || a_contact == null)
                return ReferenceResult.Unknown;

            // modify reference...

            var eRef = a_contact.GetReferenceInfo();
            if (eRef != null)
            {
                // With a_addDataOnly the owner is reported, but its references are not registered.
                if (a_addDataOnly)
                {
                    // owner is included within data-source: no copy required and contact-data is already validated...

                    return ReferenceResult.ReferenceOwner;
                }

                // hide reference...

                eRef.References.ForEach(rc =>
                {
                    // Each referenced contact is registered by its user guid, or by distinguished
                    // name when it has none. One key collects every owner that references it.
                    var ug = rc.GetData<VDCFieldUserGuid>("intuserguid");
                    if (ug != null)
                    {
                        m_lookupReferenceUG.AddOrUpdate(ug, 
                            (key) => new ATThreadSafeList<ReferenceLookupItem>() { new ReferenceLookupItem(eRef, rc) }, 
                            (key, value) =>
                        {
                            value.Add(new ReferenceLookupItem(eRef, rc));
                            return value;
                        });
                    }
                    else
                    {
                        var dn = rc.GetData("distinguishedName");
                        if (dn != null)
                        {
                            m_lookupReferenceDN.AddOrUpdate(dn,
                                (key) => new ATThreadSafeList<ReferenceLookupItem>() { new ReferenceLookupItem(eRef, rc) },
                                (key, value) =>
                                {
                                    value.Add(new ReferenceLookupItem(eRef, rc));
                                    return value;
                                });
                        }
                    }
                });
                return ReferenceResult.ReferenceOwner;
            }
            // ATConnect contacts are never treated as reference data.
            if (a_contact.AdapterRef.Provider != VDCProvider.ATConnect)
            {
                ATThreadSafeList<ReferenceLookupItem> lookup = null;
                bool useFallback = true;
                // A VDir contact with a user guid is matched only by that guid. There is no
                // distinguished-name fallback, even when the guid is not found.
                if (a_contact.AdapterRef.Provider == VDCProvider.VDir)
                {
                    var ug = a_contact.GetData<VDCFieldUserGuid>("intuserguid");
                    if (ug != null)
                    {
                        m_lookupReferenceUG.TryGetValue(ug, out lookup);
                        useFallback = false;
                    }
                }
                if (useFallback)
                {
                    var dn = a_contact.GetData("distinguishedName");
                    if (dn != null)
                        m_lookupReferenceDN.TryGetValue(dn, out lookup);
                }

                // Only owners registered earlier are found. A data contact arriving before its
                // owner is listed as a normal contact.
                if (lookup != null)
                {
                    // Every matching owner is updated. Updates coming from AddContacts
                    // (a_addDataOnly false) are temporary.
                    lookup.ForEach(rk => rk.AddOrUpdateReferenceData(a_contact, !a_addDataOnly));
                    return ReferenceResult.ReferenceData;
                }
            }
            return ReferenceResult.Unknown;
        }
        #endregion // *** Internal Contact-Reference Functionality ***
        #endregion // *** methods ***
        #region *** IDisposable Support ***

        /// <summary>Finalizer.</summary>
        ~ContactExtensionSet()
        {
            Dispose(false);
        }

        /// <summary>Free resources.</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Free resources.</summary>
        /// <param name="a_disposing">True if triggered from Dispose()!</param>
        protected virtual void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                // Set before Clear, which is therefore told to skip its disposed check.
                m_disposed = true;
                Clear(a_disposing, false);
            }
        }
        #endregion // *** IDisposable Support ***
    }
}
