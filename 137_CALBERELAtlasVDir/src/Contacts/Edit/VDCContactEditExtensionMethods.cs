using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.Contacts.Edit
{
	/// <summary>
	/// Do NOT include extension methods in namespace CALBEREL.Atlas.VDir.Contacts.
	/// </summary>
	public static class VDCContactEditExtensionMethods
	{
		/// <summary>
		/// Returns if the contact is writable or if the field a_fieldOrPropertyName is writable.
		/// </summary>
		public static bool CanEdit(this VDCContact a_this, string a_fieldOrPropertyName = null)
		{
			// Lookup is called with throw disabled, so a contact without an edit extension reports
			// false.
			VDCContactEditExtension ext = VDCContactEditExtension.Lookup(a_this, null, false);

			if (ext != null)
			{
				return ext.CanEdit(a_this, a_fieldOrPropertyName);
			}

			return false;
		}

		public static bool CanDelete(this VDCContact a_this)
		{
			// This yields false whenever there is no edit extension, because GetEditCapabilities
			// then returns Empty.
			return GetEditCapabilities(a_this).HasFlag(VDCEditCaps.Delete);
		}

		/// <summary>
		/// Returns the edit capabilities of the contact.
		/// </summary>
		public static VDCEditCaps GetEditCapabilities(this VDCContact a_this)
		{
			VDCContactEditExtension ext = VDCContactEditExtension.Lookup(a_this, null, false);

			if (ext != null)
			{
				return ext.GetEditCapabilities(a_this);
			}

			// Empty is returned when no edit extension is attached.
			return VDCEditCaps.Empty;
		}

		/// <summary>
		/// Returns if the given or any contact-extension has pending changes that need saving.
		/// </summary>
		public static bool IsEditPending(this VDCContact a_this, VDCContactEditExtension a_extension = null)
		{
			VDCContactEditExtension ext = VDCContactEditExtension.Lookup(a_this, a_extension, false);

			if (ext != null)
			{
				return ext.IsEditPending(a_this);
			}

			return false;
		}

		public static void AddOrUpdateData(this VDCContact a_this, VDCField a_data)
		{
			// The edit-extension lookup below throws when no edit extension is attached, and the
			// same applies to every AddOrUpdateData and DeleteData overload.
			VDCContactEditExtension.Lookup(a_this, null, true).AssignData(a_this, a_data.Name, a_data);
		}

		public static void AddOrUpdateData(this VDCContact a_this, IEnumerable<VDCField> a_data)
		{
			// ToDictionary throws on duplicate field names, so the sequence must not contain two
			// fields with the same Name.
			VDCContactEditExtension.Lookup(a_this, null, true).AssignData(a_this, a_data.ToDictionary(x => x.Name, x => (object)x));
		}

		public static void AddOrUpdateData(this VDCContact a_this, string a_name, object a_value)
		{
			VDCContactEditExtension.Lookup(a_this, null, true).AssignData(a_this, a_name, a_value);
		}

		public static void AddOrUpdateData(this VDCContact a_this, IReadOnlyDictionary<string, object> a_data)
		{
			VDCContactEditExtension.Lookup(a_this, null, true).AssignData(a_this, a_data);
		}

		public static void DeleteData(this VDCContact a_this, string a_name)
		{
			// Deleting is the same as assigning a null value to the field.
			VDCContactEditExtension.Lookup(a_this, null, true).AssignData(a_this, a_name, null);
		}

		public static void DeleteData(this VDCContact a_this, IEnumerable<string> a_names)
		{
			// Duplicate names throw here as well, because ToDictionary needs unique keys.
			VDCContactEditExtension.Lookup(a_this, null, true).AssignData(a_this, a_names.ToDictionary(x => x, x => (object)null));
		}

		/// <summary>
		/// Starts editing and finalizes all extensions. Changes can be accepted with
		/// SaveAsync() or rolled back by CancelEdit(). Changes to the contact may not
		/// be possible if an earlier edit is not yet accepted or canceled. For rollback
		/// ability the original values are stored in the undo part of the Contact.
		/// </summary>
		/// <param name="a_this"></param>
		/// <returns></returns>
		public static Tuple<VDCContact, VDCContactEditExtension> BeginEdit(this VDCContact a_this, bool a_enableUndo = true, VDCContactEditExtension a_extension = null)
		{
			// Throws when no matching edit extension exists. The extension that was used is
			// returned together with the contact so later SaveAsync or CancelEdit calls can target
			// it.
			VDCContactEditExtension ext = VDCContactEditExtension.Lookup(a_this, a_extension, true);
			return Tuple.Create(ext.BeginEdit(a_this, a_enableUndo), ext);
		}

		/// <summary>
		/// Undoes all changes and reverts the contact to the state the contactis in when BeginEdit was called.
		/// This feature requires that the optional parameter 'enableUndo' is set to true when BeginEdit was
		/// called. Otherwise all changes may be lost without the ability of rollback. Cancel unlocks the
		/// current editext of the contact.
		/// </summary>
		/// <param name="a_this"></param>
		/// <returns></returns>
		public static VDCContact CancelEdit(this VDCContact a_this, VDCContactEditExtension a_extension = null)
		{
			// When no edit extension is found, the contact is returned unchanged and no error is
			// raised.
			VDCContactEditExtension ext = VDCContactEditExtension.Lookup(a_this, a_extension, false);
			if (ext != null)
			{
				return ext.CancelEdit(a_this);
			}

			return a_this;
		}

		/// <summary>
		/// Given the contact holds a initial patchset retrieved from a call to LoadAsync
		/// only the changes between this snapshot and the current contact will be sent
		/// to the server. This save callback that always tries to merge ("overwrite") 
		/// server side conflicts. The adapter provided will be used to save the contact.
		/// </summary>
		/// <param name="a_adapter">The adapter to use for the save operation, otherwise the  
		/// contacts original/default adapter is used.</param>
		/// <param name="a_providerInfo">Used by COM like clients to pass informations
		/// for a provider (like authentication info). Not used in here but
		/// it is passed to the provider internal Save() method.</param>
		/// <returns></returns>
		public static Task<VDCContact> SaveAsync(this VDCContact a_this, IVDCAdapter a_adapter = null, System.Collections.Generic.Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null, VDCContactEditExtension a_extension = null)
		{
			// Saving requires an edit extension; the lookup throws if none is attached.
			VDCContactEditExtension ext = VDCContactEditExtension.Lookup(a_this, a_extension, true);
			return ext.SaveAsync(a_this, a_adapter, a_providerInfo);
		}

		/// <summary>
		/// Deletes the contact.
		/// </summary>
		public static Task DeleteAsync(this VDCContact a_this)
		{
			VDCContactEditExtension ext = VDCContactEditExtension.Lookup(a_this, null, true);
			return ext.DeleteAsync(a_this);
		}

		//--------- Helper/Convenience functions below ----------
		public static VDCContact BeginEdit(this IVDCAdapter a_this)
		{
			return null;
		}

		/// <summary>
		/// The Set helpers below map each property to its directory attribute name, and the name
		/// passed here decides which field gets written. All of them go through AddOrUpdateData, so
		/// each one needs an edit extension on the contact.
		/// </summary>
		public static void SetPicture(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("jpegPhoto", a_value);
		}

		public static void SetHasPicture(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("hasPhoto", a_value);
		}

		public static void SetDisplayName(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("displayName", a_value);
		}

		public static void SetFirstName(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("givenName", a_value);
		}

		public static void SetName(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("sn", a_value);
		}

		public static void SetTitle(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("title", a_value);
		}

		public static void SetPosition(this VDCContact a_this, object a_value)
		{
			// Position is stored in "personalTitle", while Title goes to "title".
			a_this.AddOrUpdateData("personalTitle", a_value);
		}

		public static void SetSalutation(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("salutation", a_value);
		}

		public static void SetCompany(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("company", a_value);
		}

		public static void SetDepartment(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("department", a_value);
		}

		public static void SetStreet(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("streetAddress", a_value);
		}

		public static void SetPostalCode(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("postalCode", a_value);
		}

		/// <summary>
		/// "l" and "co" are the attribute names used for city and country.
		/// </summary>
		public static void SetCity(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("l", a_value);
		}

		public static void SetCountry(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("co", a_value);
		}

		public static void SetCnoCompany(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("telephoneNumber", a_value);
		}

		public static void SetCnoMobile(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("mobile", a_value);
		}

		public static void SetCnoPrivate(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("homePhone", a_value);
		}

		public static void SetCnoOther(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("telephoneNumber2", a_value);
		}

		public static void SetCnoOther2(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("telephoneNumber3", a_value);
		}

		public static void SetCnoFax(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("facsimileTelephoneNumber", a_value);
		}

		public static void SetCnoFax2(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("facsimileTelephoneNumber2", a_value);
		}

		public static void SetEMail1(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("mail", a_value);
		}

		public static void SetEMail2(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("mail2", a_value);
		}

		public static void SetEMail3(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("mail3", a_value);
		}

		public static void SetWeb(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("contactUrl", a_value);
		}

		public static void SetXmppAddress(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("xmppAddress", a_value);
		}

		public static void SetSipAddress(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("sipAddress", a_value);
		}

		public static void SetXmppAccount(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("xmppAccount", a_value);
		}

		public static void SetBirthday(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("birthdate", a_value);
		}

		public static void SetNote(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("notice", a_value);
		}

		public static void SetSortPrefix(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("sortPrefix", a_value);
		}

		/// <summary>
		/// Provider dependent informations serialized as string
		/// </summary>
		public static void SetProviderInfo(this VDCContact a_this, object a_value)
		{
			a_this.AddOrUpdateData("providerInfo", a_value);
		}
	}
}
