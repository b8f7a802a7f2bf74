/*
 * Wraps a contact for editing: the constructor calls BeginEdit and wraps the result, and all UI
 * edits go to that wrapper. SaveCommand runs DoSave. It shows any validation error in ErrorMessage
 * and stops; otherwise it calls the wrapper's Save, then ContactSave on the thread pool, then
 * raises EditModeLeft with the Save state. CancelCommand runs ContactCancelEdit and raises
 * EditModeLeft with the Cancel state. Picture changes are written to the wrapper, and a
 * PictureProperty change is raised by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
	public class XPContactEditor : ATPropertyChangedBase
	{
		/// <summary>
		/// The contact being edited; BeginEdit, SaveAsync and CancelEdit are all called on it.
		/// </summary>
		private readonly XPContact m_xpContact;

		public event EventHandler<XPContactCardContactEditorLeftEventArgs> EditModeLeft;
		#region Properties

		[ATSupportPropertyChanged(true)]
		public string ErrorMessage
		{
			get => base.AutoGet<string>();
			set => base.AutoSet<string>(value);
		}

		/// <summary>
		/// Returns a list of fields that should be readonly, no matter what the edit state is.
		/// These fields could contain numbers from external adapters and should not be changed.
		/// </summary>
		public string[] IsReadOnlyFields { get; private set; }

		/// <summary>
		/// Returns the editable copy of the contact. All field changes should be applied on this copy.
		/// When Save() is called, the copy will be used to update the fields of the underlying contact.
		/// </summary>
		public XPContactEditorContactWrapper EditableContact { get; private set; }

		public ATCommand SaveCommand { get; private set; }
		public ATCommand CancelCommand { get; private set; }

		[ATSupportPropertyChanged(true)]
		public byte[] Picture => EditableContact?.Picture;

		public string PostalCodeCityDescription => $"{ResX.Ids_Contact_PostalCode} / {ResX.Ids_Contact_Location}";

		public bool IsSearchLinkVisible { get; internal set; }

		public Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> ProviderInfo { get; set; }

		#endregion

		#region Initialization/Clean-up

		/// <summary>
		/// Throws on a null contact. BeginEdit runs before the commands exist, so EditableContact
		/// is set by the time either command can run.
		/// </summary>
		public XPContactEditor(XPContact a_contact, string[] a_isReadOnlyFields)
		{
			if (a_contact == null)
				throw new ArgumentNullException(nameof(a_contact));

			m_xpContact = a_contact;
			EditableContact = new XPContactEditorContactWrapper(m_xpContact.BeginEdit());

			// init commands
			SaveCommand = new ATCommand(ATCommandId.None,
				a_cd => DoSave(),
				a_data => true);
			CancelCommand = new ATCommand(ATCommandId.None,
				a_cd => DoCancel(),
				a_data => true);

			IsReadOnlyFields = a_isReadOnlyFields;
		}

		/// <summary>
		/// A failure inside ContactSave is not rethrown; it is passed to listeners in
		/// ExceptionWhileSaving. Any other exception is logged, shown in ErrorMessage, and no event
		/// is raised.
		/// </summary>
		private async Task DoSave()
		{
			try
			{
				var error = EditableContact.Error;
				if (!string.IsNullOrEmpty(error))
				{
					ErrorMessage = error;
					return;
				}

				ErrorMessage = string.Empty;
				EditableContact.Save();
				var contact = m_xpContact;
				Exception saveException = null;
				try
				{
					await ContactSave().ContinueWithThreadPool();
				}
				catch (Exception e)
				{
					saveException = e;
				}

				// Raised after both successful and failed saves, with the edited contact as
				// NewOrModifiedContact.
				ATCSServices.SaveInvoke(EditModeLeft, this, new XPContactCardContactEditorLeftEventArgs
				{
					State = XPContactCardContactEditorLeftEventArgs.ResultState.Save,
					NewOrModifiedContact = contact,
					ExceptionWhileSaving = saveException
				});

			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				ErrorMessage = e.Message;
			}
		}

		/// <summary>
		/// Rewrites each number field of the wrapper into contact-card display format: call numbers
		/// through ToCallNumber and fax numbers through ToUmsCallNumber. Any exception is logged,
		/// leaving the fields already rewritten in place.
		/// </summary>
		private void CorrectCallNumbers()
		{
			try
			{
				var telephony = m_xpContact.Root.GetComponentThrow<XPComponentTelephony>();
				Func<string, string> numToDisplayFunc = x => telephony.FormatDisplayNumber(telephony.ToCallNumber(x), XPCallNumberDisplayFormat.ContactCard);
				Func<string, string> faxToDisplayFunc = x => telephony.FormatDisplayNumber(telephony.ToUmsCallNumber(x), XPCallNumberDisplayFormat.ContactCard);

				EditableContact.CnoCompany = numToDisplayFunc(EditableContact.CnoCompany);
				EditableContact.CnoMobile = numToDisplayFunc(EditableContact.CnoMobile);
				EditableContact.CnoOther = numToDisplayFunc(EditableContact.CnoOther);
				EditableContact.CnoOther2 = numToDisplayFunc(EditableContact.CnoOther2);
				EditableContact.CnoPrivate = numToDisplayFunc(EditableContact.CnoPrivate);
				EditableContact.CnoFax = faxToDisplayFunc(EditableContact.CnoFax);
				EditableContact.CnoFax2 = faxToDisplayFunc(EditableContact.CnoFax2);
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
			}
		}

		/// <summary>
		/// Cancel is raised even if ContactCancelEdit threw, in which case the error message is set
		/// first. Returns a completed task.
		/// </summary>
		private Task DoCancel()
		{
			try
			{
				ContactCancelEdit();
			}
			catch (Exception e)
			{
				XPLog.Contacts.TRACE(e);
				ErrorMessage = e.Message;
			}

			ATCSServices.SaveInvoke(EditModeLeft, this, new XPContactCardContactEditorLeftEventArgs
			{
				State = XPContactCardContactEditorLeftEventArgs.ResultState.Cancel
			});

			return Task.FromResult(false);
		}

		/// <summary>
		/// Scales the source bytes with ATPhotoHelper to size 250 as JPEG before storing them. The
		/// property change is raised by hand because Picture only reads through to the wrapper.
		/// </summary>
		public async Task SetAndScalePictureAsync(byte[] a_picBytesSource)
		{
			var picBytesScaled = await ATPhotoHelper.FormatPhotoAsync(a_picBytesSource, 250, 
				ATPhotoHelper.ImageFormats.JPEG).ContinueWithThreadPool();
			EditableContact.Picture = picBytesScaled;
			RaisePropertyChanged<byte[]>(PictureProperty);
		}

		public void ClearPicture()
		{
			EditableContact.Picture = null;
			RaisePropertyChanged<byte[]>(PictureProperty);
		}
		#endregion

		#region Helper methods

		public static readonly ATPropertyInfo ErrorMessageProperty = ATPropertyInfo.Create<XPContactEditor>(a_property => a_property.ErrorMessage);
		public static readonly ATPropertyInfo PictureProperty = ATPropertyInfo.Create<XPContactEditor>(a_property => a_property.Picture);

		/// <summary>
		/// DoSave calls this step; an override replaces how the contact is persisted. ProviderInfo
		/// is passed unchanged.
		/// </summary>
		protected virtual async Task ContactSave()
		{
			await m_xpContact.SaveAsync(ProviderInfo).ContinueWithThreadPool();
		}

		protected internal virtual void ContactCancelEdit()
		{
			m_xpContact.CancelEdit();
		}
		#endregion
	}
}
