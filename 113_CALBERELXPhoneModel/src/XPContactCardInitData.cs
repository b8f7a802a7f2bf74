/*
 * Holds what a contact card is opened with: flags, read-only fields, an offline contact, base
 * URIs, journal entries, and callbacks for re-initialisation and external search. It can also
 * create a weak property observer whose any-change handler raises CardReinit.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
	internal class XPContactCardInitData : IATSmartDisposable
	{
		/// <summary>
		/// Creates the instance of this class - Observer will be set internally
		/// If null, no observer will be created.
		/// </summary>
		public XPContactCardInitData(Action<ATPropertyObserver> a_initCardReinitObserver = null)
		{
			// Without a callback, Observer stays null and CardReinit is never raised from here.
			// The callback receives the observer before the any-change handler is attached.
			if (a_initCardReinitObserver != null)
			{
				Observer = ATPropertyObserver.CreateWeak();
				a_initCardReinitObserver(Observer);

				Observer.RegisterAnyChangeHandler(() => ATCSServices.SaveInvoke(CardReinit, this, EventArgs.Empty));
			}
		}

		#region Events

		public event EventHandler CardReinit;
		public Action<XPContactCardInitData, XPContact> SelectedContactChanged;

		#endregion Events

		public ATPropertyObserver Observer { get; }
		public string[] ReadOnlyFields { get; set; }
		public XPContactCardFlags Flags { get; set; }
		public XPContact OfflineContact { get; set; }
		public ATUri ContactBaseUri { get; set; }
		public ATUri SearchAlternativeContactsBaseUri { get; set; }
		public XPJournalEntry JournalEntry { get; set; }
		public XPFederationContactRequest FederationContactRequest { get; set; }
		public List<XPJournalEntry> JournalEntriesHistory { get; set; }
		/// <summary>
		/// Returns null or a tuple of contact and two URIs for rebuilding the card.
		/// </summary>
		public Func<XPContactCardInitData, (XPContact, ATUri, ATUri)?> GetReinitData { get; set; }
		public Func<(ATUri, ATUri), System.Threading.Tasks.Task<(VDCContact contact, int adapterIndex)[]>> ExternalContactSearch { get; set; }

		#region Clean-up

		public void SmartDispose()
		{
			Observer.SafeDispose();
		}
		#endregion
	}
}
