/*
 * Tracks the contact list entry for one URI and keeps that contact's call-center information in
 * step with attached call-center users and queues. A property observer resolves Contact again from
 * the list's ContactLookup on each change, and disposes the instance once an observed call-center
 * source reaches the Idle state. Attach stores the owner and refreshes call-center info. Detaching
 * the current owner, or disposing, ends the observation. Each change of Contact refreshes the
 * call-center info of both the old and the new contact, and the list's self queues.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir;

namespace CALBEREL.XPhone.Model {
    public sealed class XPContactListObserver : ATPropertyChangedBase, IDisposable,
        IExtension<ATCallCenterUser>, IExtension<ATCallCenterQueue> {
        public static readonly ATPropertyInfo ContactProperty = ATPropertyInfo.Create<XPContactListObserver>(c => c.Contact);
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(CALBEREL.Atlas.Model.ATPropertyObserver.SourceReference.Strong);

        public XPContactListObserver(XPContactList a_contactList, ATUri a_uri) {
            if(a_contactList == null) {
                throw new ArgumentNullException(nameof(a_contactList));
            }
            if(!ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.Unknown)) {
                throw new ArgumentOutOfRangeException(nameof(a_uri));
            }

            Uri = a_uri;

            // When the lookup no longer holds the URI, Contact becomes null, which still refreshes
            // the call-center info of the contact it replaces.
            m_observer.RegisterHandler<XPContactList>(XPContactList.ContactLookupProperty, (s, c) => {
                XPContact contact;
                if(s.ContactLookup.TryGetValue(Uri, out contact)) {
                    Contact = contact;
                } else {
                    Contact = null;
                }
            });

            // Applies to observed sources of type ATCallCenterObservableBase; any of them reaching
            // Idle disposes the whole observer.
            m_observer.RegisterHandler<ATCallCenterObservableBase>(ATCallCenterObservableBase.ObjectStateProperty, (s, c) => {
                if(s.ObjectState == ATCallCenterObjectState.Idle) {
                    Dispose();
                }
            });

            // add constructor argument as soft reference
            m_observer.AddSource(a_contactList, ATPropertyObserver.SourceReference.Weak);

            // initialize
            XPContact contactValue;
            if(a_contactList.ContactLookup.TryGetValue(Uri, out contactValue)) {
                Contact = contactValue;
            }
        }

        public void Dispose() {
            // IsDisposed is set first so Attach rejects further owners. The refresh just below
            // passes true to get past the disposed check, while the refresh triggered by clearing
            // Contact afterwards returns early.
            IsDisposed = true;

            m_observer.SafeDispose();

            RefreshCallCenter(true);

            Contact = null;
        }

        public bool IsDisposed { get; private set; }

        public ATUri Uri { get; private set; }

        [ATSupportPropertyChanged]
        public XPContact Contact {
            get { return AutoGet<XPContact>(default(XPContact)); }
            private set {
                // The previous value is read before AutoSet so the refresh can also update the
                // contact being replaced; for example, changing from contact A to null still
                // refreshes A.
                var contactValue = this.Contact;

                if(AutoSet(value)) {
                    RefreshCallCenter(a_reset: contactValue);
                }
            }
        }

        #region Call Center Support

        private bool IsValidForCallCenterInfo { get { return CallCenterUser != null || CallCenterQueue != null; } }

        /// <summary>
        /// Does nothing unless a user or queue is attached, and after disposal runs only when
        /// a_ignoreDisposed is true.
        /// </summary>
        private void RefreshCallCenter(bool a_ignoreDisposed = false, XPContact a_reset = null, [CallerMemberName] string a_caller = "") {
            if(IsValidForCallCenterInfo == false) {
                return;
            }

            if(IsDisposed && !a_ignoreDisposed) {
                return;
            }

            Contact?.CallCenterInfo?.RefreshAll(this);
            a_reset?.CallCenterInfo?.RefreshAll(this);
            var context = Contact ?? a_reset;
            context?.Root?.GetComponent<XPComponentContacts>()?.ContactList?.RefreshSelfQueues();
        }

        internal ATCallCenterUser CallCenterUser { get; private set; }

        public void Attach(ATCallCenterUser a_owner) {
            if(a_owner == null) {
                throw new ArgumentNullException(nameof(a_owner));
            }

            if(IsDisposed) {
                throw new ObjectDisposedException(nameof(XPContactListObserver));
            }

            m_observer.AddOrReplaceSource(a_owner, ATPropertyObserver.SourceReference.Weak);

            // An owner that is already Idle disposes the observer at once; the owner is still
            // stored, but the refresh below then returns early because IsDisposed is set.
            if(a_owner.ObjectState == ATCallCenterObjectState.Idle) {
                Dispose();
            }

            CallCenterUser = a_owner;
            RefreshCallCenter();
        }

        public void Detach(ATCallCenterUser a_owner) {
            // Detaching any owner other than the current one is ignored; detaching the current one
            // disposes the observer rather than just clearing the owner.
            if(CallCenterUser != a_owner) {
                return;
            }

            m_observer.RemoveSource(a_owner);
            Dispose();
        }

        internal ATCallCenterQueue CallCenterQueue { get; private set; }

        public void Attach(ATCallCenterQueue a_owner) {
            if(a_owner == null) {
                throw new ArgumentNullException(nameof(a_owner));
            }

            if(IsDisposed) {
                throw new ObjectDisposedException(nameof(XPContactListObserver));
            }

            m_observer.AddOrReplaceSource(a_owner, ATPropertyObserver.SourceReference.Weak);

            if(a_owner.ObjectState == ATCallCenterObjectState.Idle) {
                Dispose();
            }

            CallCenterQueue = a_owner;
            RefreshCallCenter();
        }

        public void Detach(ATCallCenterQueue a_owner) {
            if(CallCenterQueue != a_owner) {
                return;
            }

            m_observer.RemoveSource(a_owner);
            Dispose();
        }

        #endregion
    }
}
