using System;
using System.IO;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.Model
{
	/// <summary> Describes an item of a team </summary>
	/// <see cref="XPComponentContacts.GetTeamsAsync" />
	public class XPTeamItem : ATPropertyChangedBase
	{
		/// <summary>
		/// The observer holds the contact weakly, so this item does not keep the contact alive.
		/// </summary>
		private readonly ATPropertyObserver m_obserer =
			ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak);

		private readonly XPContact m_contact;
		private string m_lastRefreshNumberAndFormatHash;
		private bool m_changed;
		
		/// <summary> Constructs a new instance. </summary>
		/// <param name="a_contact"> object of type <see cref="XPContact" />. </param>
		/// <seealso cref = "XPComponentContacts.GetTeamsAsync" />
		public XPTeamItem(XPContact a_contact)
		{
			if (a_contact == null)
			{
				throw new ArgumentNullException(nameof(a_contact));
			}

			m_contact = a_contact;

			// Any change to the contact's call numbers forces a full refresh, whatever the stored
			// hash is.
			m_obserer.RegisterHandler<XPContact>(XPContact.CallNumbersProperty,
				(s, c) => Refresh());

			m_obserer.AddSource(m_contact);
		}

		public XPContact Contact => m_contact;

		#region Public Properties

		/// <summary> A public observable property for <see cref="TeamDisplayNumber"/> property. </summary>
		public static readonly ATPropertyInfo TeamDisplayNumberProperty =
			ATPropertyInfo.Create<XPTeamItem>(a_item => a_item.TeamDisplayNumber, true);

		/// <summary> A public observable property for <see cref="TeamSortNumber"/> property. </summary>
		public static readonly ATPropertyInfo TeamSortNumberProperty =
			ATPropertyInfo.Create<XPTeamItem>(a_item => a_item.TeamSortNumber, true);

		/// <summary> A public observable property for <see cref="IsTeamDisplayNumberInternal"/> property. </summary>
		public static readonly ATPropertyInfo IsTeamDisplayNumberInternalProperty =
			ATPropertyInfo.Create<XPTeamItem>(a_item => a_item.IsTeamDisplayNumberInternal, true);

		/// <summary>
		/// Gets or sets the display number for team usage. The number of related <see cref="Contact" /> was further adjusted
		/// with this number number.
		/// </summary>
		[ATSupportPropertyChanged]
		public string TeamDisplayNumber
		{
			get
			{
				return AutoGet(null as string);
			}

			private set
			{
				// AutoSet reports whether the value actually changed; the flag collects this
				// across the three properties during one refresh.
				if (AutoSet(value))
				{
					m_changed = true;
				}
			}
		}

		/// <summary> Sort number to sort contact by <see cref="TeamDisplayNumber" /> </summary>
		[ATSupportPropertyChanged]
		public string TeamSortNumber
		{
			get
			{ 
				return AutoGet(null as string);
			}
			
			private set
			{
				if (AutoSet(value))
				{
					m_changed = true;
				}
			}
		}

		/// <summary> True if the number looks as XPhone internal. </summary>
		[ATSupportPropertyChanged]
		public bool IsTeamDisplayNumberInternal
		{
			get
			{
				return AutoGet(false);
			}
			
			private set
			{
				if (AutoSet(value))
				{
					m_changed = true;
				}
			}
		}
		#endregion
		
		/// <summary> Refresh the number format if the number or the formatting settings has changed. </summary>
		/// <remarks> The related members must be on the UI thread. </remarks>
		public bool RefreshIfRequired(XPComponentTelephony a_telephony = null)
		{
			return Refresh(a_telephony, false);
		}

		/// <summary> Refresh the number format. </summary>
		/// <remarks> The related members must be on the UI thread. </remarks>
		/// <param name="a_force">Set to false to indicated that only changes
		///                       should be refreshed. True to force refresh.</param>
		/// <param name="a_telephony">The telephony component.</param>
		public bool Refresh(XPComponentTelephony a_telephony = null, bool a_force = true)
		{
			if (a_telephony == null)
			{
				a_telephony = m_contact.Root.GetComponent<XPComponentTelephony>();
			}

			// A null result means the number and format hash are unchanged, so nothing is updated
			// and false is returned.
			var tuple = FormatContactNumber(m_contact, a_telephony, m_lastRefreshNumberAndFormatHash);
			if (tuple == null)
			{
				return false;
			}

			// Notifications are held until all three values and the hash are updated, so listeners
			// never see a half-updated display number and sort key.
			using (SuspendPropertyChanged())
			{
				// Reset before the setters so the return value reflects only this refresh.
				m_changed = false;
				TeamDisplayNumber = tuple.Item1;
				TeamSortNumber = tuple.Item2;
				IsTeamDisplayNumberInternal = tuple.Item3;
				m_lastRefreshNumberAndFormatHash = tuple.Item5;
			}
			return m_changed;
		}
		
		/// <summary> Returns a string that represents the current object. </summary>
		public override string ToString()
		{
			return $"XPTeamItem({TeamDisplayNumber}, {TeamSortNumber}, isInternal={IsTeamDisplayNumberInternal})/{m_contact}";
		}

		/// <summary> Returns the display number and the cno hash from <see cref="XPContact" />. </summary>
		private static Tuple<string, string, bool, ATTCallNumber, string> FormatContactNumber(XPContact a_contact,
			XPComponentTelephony a_telephony, string a_numberAndFormatHash)
		{
			if (a_contact == null || a_telephony == null)
			{
				// The shared empty result carries a null hash, so the next refresh always formats
				// again.
				return m_emptyNumber;
			}

			ATTCallNumber displayNumber = ATTCallNumber.Empty;
			string teamDisplayNumber = string.Empty, sortNumber = String.Empty;
			bool isInternal = false;
			string numberAndFormatHash = null;
			try
			{
				XPCallNumber defaultCTINumber = a_contact.DefaultCTINumber;
				if (XPCallNumber.IsNullOrEmpty(defaultCTINumber))
				{
					return m_emptyNumber;
				}

				displayNumber = defaultCTINumber.CallNumber;
				Tuple<bool, ATTCallNumber> t = a_telephony.AttachNumberToDevice(displayNumber);
				// A number attached to a device uses the team format and can be internal; any
				// other number uses the contact card format and is never internal.
				if (t.Item1) // is it attached to a device?  
				{
					// YES, use formated line number
					displayNumber = t.Item2;
					numberAndFormatHash = displayNumber.GetCnoAndFormatHash();
					// Equal hashes mean neither the number nor its formatting changed since the
					// last refresh.
					if (string.Equals(numberAndFormatHash, a_numberAndFormatHash))
					{
						// nothing has changed
						return null;
					}
					teamDisplayNumber = a_telephony.FormatDisplayNumber(displayNumber, XPCallNumberDisplayFormat.Team);
					isInternal = displayNumber.IsInternal;
				}
				else
				{
					// NO use for a (device specific) formated urlNumber
					numberAndFormatHash = displayNumber.GetCnoAndFormatHash();
					if (string.Equals(numberAndFormatHash, a_numberAndFormatHash))
					{
						// nothing has changed
						return null;
					}
					teamDisplayNumber = a_telephony.FormatDisplayNumber(displayNumber, XPCallNumberDisplayFormat.ContactCard);
				}

				sortNumber = displayNumber.GetCnoHash();
			}
			catch (Exception e)
			{
				// A failure is logged and the values gathered so far are still returned; the empty
				// display text replaces the old one, and the hash may already be set.
				XPLog.Contacts.WARNING(e, null, ATLogLevel.Off);
			}
			
			return Tuple.Create(teamDisplayNumber, sortNumber, isInternal, displayNumber, numberAndFormatHash);
		}

		// Return value if the contacts is empty.
		private static readonly Tuple<string, string, bool, ATTCallNumber, string> m_emptyNumber =
			Tuple.Create(string.Empty, string.Empty, false, ATTCallNumber.Empty, null as string);
	}
}
