using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Contacts
{
    /// <summary>
    /// This class provides an observer for a VDCContact instance. 
    /// The method <see cref="System.Collections.Concurrent.BlockingCollection{VDCField}.GetConsumingEnumerable"/> must used to subscribe changes.
    /// Call method <see cref="System.Collections.Concurrent.BlockingCollection{VDCField}.CompleteAdding"/> for abort subscription.
    /// Dispose to release native data.
    /// </summary>
    /// <remarks>
    /// This class is thread-safe
    /// </remarks>
    public sealed class VDCContactObserver : BlockingCollection<VDCField>
    {
        /// <summary>
        /// A null contact is allowed. The observer then never receives fields.
        /// </summary>
        public VDCContactObserver(VDCContact a_contact)
        {
            Contact = a_contact;
            HasChanged = false;
            if (Contact != null)
                Contact.FieldsChanged += Contact_FieldsChanged;
        }

        private bool m_disposed;

        /// <summary>
        /// Runs on the thread raising the event. After CompleteAdding, changes are ignored.
        /// Failures from Add, e.g. after a concurrent CompleteAdding or Dispose, are swallowed.
        /// </summary>
        private void Contact_FieldsChanged(object sender, ATEventArg<IReadOnlyDictionary<string, VDCField>> e)
        {
            if (IsAddingCompleted)
                return;
            // Set before adding, so it stays true even if queuing fails.
            HasChanged = true;
            try
            {
                foreach (var field in e.Data.Values)
                    Add(field);
            }
            catch { }
        }

        public VDCContact Contact { get; private set; }
        public bool HasChanged { get; private set; }

        // Destructor and Finalize are equal, if not in a cleanup scenario, the destructor will be called
        // see also https://en.wikibooks.org/wiki/C_Sharp_Programming/Miscellaneous#Use_of_Finalize.2C.C2.A0Dispose.2C.C2.A0and.C2.A0destructors
        ~VDCContactObserver()
        {
            // The contact's event holds this observer, so while subscribed it is reachable from
            // the contact. Only an explicit Dispose unsubscribes.
            Dispose(false);
        }

        /// <summary>
        /// Dispose all managed and native objects
        /// </summary>
        protected override void Dispose(bool a_disposing)
        {
            // The guard makes unsubscribing happen once. The base Dispose still runs on every
            // call.
            if (!m_disposed)
            {
                m_disposed = true;
                if (a_disposing)
                {
                    if (Contact != null)
                        Contact.FieldsChanged -= Contact_FieldsChanged;
                }
            }
            base.Dispose(a_disposing);
        }
    }
}
