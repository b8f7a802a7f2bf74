/*
 * Builds a one-time, read-only list of field-name/value rows that describe a contact, and offers
 * commands to copy that list to the clipboard and to close a window. The constructor fills the
 * list from the contact's base data table for the keys in VDCFields.Lookup and sorts these rows by
 * field name. If an original contact is given, contact-list rows are added after them. The copy
 * command reads the finished list to produce tab-separated text, and both commands are created
 * lazily and cached on first access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight.Command;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public class ContactDetailsViewModel
	{
		#region ctor
		/// <summary>
		/// The fields must be assigned before CreateContactDetailsItems runs, because it reads both
		/// of them. Either contact may be null.
		/// </summary>
		public ContactDetailsViewModel( XPContact a_contact, XPContact a_originalContact )
		{
			m_contact			= a_contact;
			m_originalContact	= a_originalContact;
			ContactDetailItems	= CreateContactDetailsItems();
		}
		#endregion



		#region public ContactDetailItems
		public ReadOnlyObservableCollection<DetailItem> ContactDetailItems { get; }
		#endregion


		#region public CopyToClipboardCommand
		private ICommand	m_copyToClipboardCommand;
		/// <summary>
		/// The command parameter is ignored; the clipboard text always comes from
		/// ContactDetailItems.
		/// </summary>
		public  ICommand	CopyToClipboardCommand => m_copyToClipboardCommand ?? (m_copyToClipboardCommand = new RelayCommand<object>( CopyContactToClipboard ) );
		#endregion

		#region public CloseCommand
		private ICommand	m_closeCommand;
		/// <summary>
		/// CloseWindow calls Close on the parameter directly, so the view must bind the window as
		/// the command parameter.
		/// </summary>
		public  ICommand	CloseCommand   => m_closeCommand ?? (m_closeCommand = new RelayCommand<Window>( CloseWindow ) );
		#endregion



		#region private CreateContactDetailsItems
		private ReadOnlyObservableCollection<DetailItem> CreateContactDetailsItems()
		{
			var tempItems = new List<DetailItem>();

			// A null contact or a null base contact yields no data-table rows. Only the
			// contact-list rows below can then appear.
			var tempBaseContact  = m_contact?.BaseContact;
			if( tempBaseContact != null )
			{
				var tempDataTable	  = tempBaseContact.GetDataTable( VDCFields.Lookup.Keys );
				foreach( var tempEntry in tempDataTable )
				{
					var tempDetailsItem = CreateContactDetailsItem( tempEntry );
					if( tempDetailsItem != null )
						tempItems.Add( tempDetailsItem );
				}
			}

			// Only the data-table rows are sorted, using DetailItem.CompareTo. Ordinal order puts
			// uppercase before lowercase, so "Zip" comes before "city". The contact-list rows
			// added afterwards stay at the end in insertion order.
			tempItems.Sort();

			if( m_originalContact != null  )
			{
				// If the original contact's base is not a CLSContact, the only row added is
				// IsInContactList with "False".
				var tempCLSContact = m_originalContact.BaseContact as CLSContact;
				tempItems.Add( new DetailItem( "ContactList_IsInContactList", (tempCLSContact != null).ToString()  ) );
				if( tempCLSContact != null )
				{
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.Id), tempCLSContact.Id.ToString()  ) );
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.IsUserContact), tempCLSContact.IsUserContact.ToString()  ) );
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.IsDeletedUserContact), tempCLSContact.IsDeletedUserContact.ToString()  ) );
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.OrigDistinguishedName), tempCLSContact.OrigDistinguishedName ) );
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.OrigAdapterId), tempCLSContact.OrigAdapterId.ToString() ) );

					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.GroupIds) + ".Count", tempCLSContact.GroupIds.Count.ToString() ) );

					// create the string with Guids
					string tempGuidsString = "";
					// Each Guid is followed by two spaces, so the value has trailing spaces. An
					// empty GroupIds list gives an empty string, which is shown as-is and not as
					// "-".
					tempCLSContact.GroupIds.ForEach( a_group => tempGuidsString += a_group.ToString() + "  " );
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.GroupIds) + ": Guids", tempGuidsString ) );

					// create the string with Groupnames
					tempGuidsString = "";
					tempCLSContact.GroupIds.ForEach( a_group =>
					{
						// Group names come from the shared contact-list cache reached through the
						// MasterViewModel singleton. A group that is not cached shows as "<null>".
						var tempGroup = MasterViewModel.Instance.Contacts.ContactList.GetGroupFromCache( a_group );
						tempGuidsString += (tempGroup == null) ? "<null>  " : tempGroup.Name + "  ";
					});
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact.GroupIds) + ": GroupNames", tempGuidsString ) );

					// The field is wrapped in a KeyValuePair so that GetValue's rule applies: a
					// null field or an empty value becomes "-".
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact) + ": sortPrefix",   GetValue( new KeyValuePair<string, VDCField>( "sortPrefix",    tempCLSContact.SortPrefix    ) ) ) );
					tempItems.Add( new DetailItem( "ContactList_" + nameof(CLSContact) + ": providerInfo", GetValue( new KeyValuePair<string, VDCField>( "providerInfo",  tempCLSContact.ProviderInfo  ) ) ) );
				}
			}

			return new ReadOnlyObservableCollection<DetailItem>( new ObservableCollection<DetailItem>( tempItems ) );
		}
		#endregion

		#region private CreateContactDetailsItem
		private DetailItem CreateContactDetailsItem( KeyValuePair<string, VDCField> a_entry )
		{
			return new DetailItem( GetFieldname( a_entry ), GetValue( a_entry ) );
		}
		#endregion

		#region private GetFieldname
		private static string GetFieldname( KeyValuePair<string, VDCField> a_entry )
		{
			// With no field, the raw key is the name. Otherwise a field with Name "tel" and
			// DisplayName "Phone" gives "tel (Phone)".
			if( a_entry.Value == null )
				return a_entry.Key;

			return $"{a_entry.Value.Name} ({a_entry.Value.DisplayName})";
		}
		#endregion

		#region private GetValue
		/// <summary>
		/// The result is never null or empty. A missing field, or a null or empty value, yields
		/// "-", so no row ever shows a blank value.
		/// </summary>
		private static string GetValue( KeyValuePair<string, VDCField> a_entry )
		{
			string tempValueString = null;

			var tempVdcField = a_entry.Value;
			if( tempVdcField != null )
				tempValueString = tempVdcField.GetValueOrDefault();

			if( string.IsNullOrEmpty( tempValueString ) )
				tempValueString = "-";

			return tempValueString;
		}
		#endregion



		#region private CopyContactToClipboard
		private void CopyContactToClipboard( object a_obj )
		{
			Clipboard.SetText( GetContactDetailsAsString() );
		}
		#endregion


		#region private CloseWindow
		private void CloseWindow( Window a_window )
		{
			a_window.Close();
		}
		#endregion


		#region private GetContactDetailsAsString
		private string GetContactDetailsAsString()
		{
			StringBuilder tempSb = new StringBuilder();
			foreach( var tempDetail in ContactDetailItems )
			{
				// Each row becomes "FieldName<TAB>Value" plus a newline, in the same order as
				// ContactDetailItems.
				tempSb.AppendFormat( "{0}{1}{2}", tempDetail.FieldName, "\t", tempDetail.Value );
				tempSb.AppendLine();
			}

			return tempSb.ToString();
		}
		#endregion



		#region public class DetailItem
		public class DetailItem : IComparable<DetailItem>
		{
			public DetailItem( string a_fieldName, string a_value )
			{
				FieldName = a_fieldName;
				Value     = a_value;
			}

			public string FieldName { get; }
			public string Value     { get; }

			/// <summary>
			/// Comparison is ordinal and case-sensitive. string.Compare orders a null FieldName
			/// before any other string.
			/// </summary>
			public int CompareTo( DetailItem a_other ) => string.Compare( FieldName, a_other.FieldName, StringComparison.Ordinal );
		}
		#endregion


		#region private members
		private readonly XPContact m_contact;
		private readonly XPContact m_originalContact;
		#endregion
	}
}
