/*
 * Wraps an XPContactEditor as a WPF view model for editing one contact. It relays the editor's
 * save and cancel commands, shows the contact picture as a cached bitmap, and lets the user pick a
 * picture file or clear the picture. A weak property observer watches the wrapped editor, so a
 * picture change there drops the cached bitmap and raises a change for Picture. Setting Groups
 * selects the favourites group when there is one, and each group selection rewrites the editor's
 * provider info so that one provider key maps to that group. For new contacts, a search command
 * opens a contact finder window, and the contact it returns is copied field by field into the
 * editable contact.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection.Base;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;

namespace CALBEREL.XPhone.ViewModel.Classes
{
	public class ContactEditor : ATPropertyChangedBase, IDisposable
	{
		/// <summary>
		/// Handlers are registered on this observer in the constructor, and the Editor setter adds
		/// or removes its source, so it only reports changes from the current editor.
		/// </summary>
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Weak, null, true, true);

		private bool m_disposed;

		private ICommand m_searchContactCommand;

		private XPContactEditor m_editor;

		private BitmapImage m_picture;

		private IEnumerable<CLSGroup> m_groups;

		private CLSGroup m_selectedGroup;

		public ATCommandVM SaveCommand { get; }

		public ATCommandVM CancelCommand { get; }

		public RelayCommand SelectPictureCommand { get; }

		public RelayCommand ClearPictureCommand { get; }

		public static readonly ATPropertyInfo PictureProperty = ATPropertyInfo.Create<ContactEditor>((ContactEditor a_property) => a_property.Picture, true, false);

		/// <summary>
		/// Created on first access. The command can run only while the contact is new and the
		/// editor shows the search link. Its FrameworkElement argument is passed on in the popup
		/// message.
		/// </summary>
		public ICommand SearchContactCommand => m_searchContactCommand ?? (m_searchContactCommand = new GalaSoft.MvvmLight.Command.RelayCommand<FrameworkElement>(SearchContact, (FrameworkElement a) => m_editor.EditableContact.IsNewContact && m_editor.IsSearchLinkVisible));

		public IEnumerable<CLSGroup> Groups
		{
			get
			{
				return m_groups;
			}
			set
			{
				// The setter raises no change notification of its own. Picking the favourites
				// group goes through SelectedGroup, so it also rewrites the editor's ProviderInfo.
				m_groups = value;
				SelectFavouriteGroup();
			}
		}

		public CLSGroup SelectedGroup
		{
			get
			{
				return m_selectedGroup;
			}
			set
			{
				// Every assignment, null included, replaces the editor's ProviderInfo with a new
				// one-entry dictionary.
				m_selectedGroup = value;
				UpdateProviderInfoWithSelectedGroup();
			}
		}

		public bool IsShowGroups
		{
			get
			{
				// A null or empty group list both give false.
				if (Groups != null)
				{
					return Groups.Any();
				}
				return false;
			}
		}

		public string ControlTitle
		{
			get
			{
				if (!m_editor.EditableContact.IsNewContact)
				{
					return Resource.Principal_ContactEditorTitle;
				}
				return Resource.Principal_ContactEditorNewContactTitle;
			}
		}

		[ATSupportPropertyChanged(true)]
		public XPContactEditor Editor
		{
			get
			{
				return m_editor;
			}
			private set
			{
				// The previous editor is detached first, so its picture changes no longer clear
				// this object's cache.
				if (m_editor != null)
				{
					m_observer.RemoveSource(m_editor);
				}
				m_editor = value;
				if (value != null)
				{
					m_observer.AddSource(value);
				}
			}
		}

		[ATSupportPropertyChanged(true)]
		public ImageSource Picture
		{
			get
			{
				// The bitmap is built on the first get and reused until HandlerPictureChanged
				// clears it. If the converter returns null, nothing is cached and the next get
				// converts again.
				object picture = m_picture;
				if (picture == null)
				{
					picture = XPContactToImageConverter.ToBitmapImage(m_editor.EditableContact.Picture);
					m_picture = (BitmapImage)picture;
				}
				return (ImageSource)picture;
			}
		}

		public ContactEditor(XPContactEditor a_contactEditor)
		{
			// The picture handler is registered and registration is completed before Editor adds
			// the source. The argument must not be null, because the command wrappers below read
			// Editor.SaveCommand and Editor.CancelCommand.
			m_observer.RegisterHandler<XPContactEditor>(XPContactEditor.PictureProperty, HandlerPictureChanged);
			m_observer.CompleteRegistration();
			Editor = a_contactEditor;
			SaveCommand = new ATCommandVM(Editor.SaveCommand);
			CancelCommand = new ATCommandVM(Editor.CancelCommand);
			SelectPictureCommand = new RelayCommand(ExecuteSelectPicture);
			ClearPictureCommand = new RelayCommand(ExecuteClearPicture);
		}

		public void Dispose()
		{
			// A second call does nothing. The editor is detached before the observer is disposed.
			if (!m_disposed)
			{
				if (m_editor != null)
				{
					m_observer.RemoveSource(m_editor);
				}
				m_observer.SafeDispose();
				m_disposed = true;
			}
		}

		private void SelectFavouriteGroup()
		{
			// A null list, or one without a favourite group, leaves the selection unchanged.
			CLSGroup favourites = m_groups?.FirstOrDefault((CLSGroup a_g) => a_g.Features.HasFlag(CLSGroup.Feature.IsFavourites));
			if (favourites != null)
			{
				SelectedGroup = favourites;
			}
		}

		private void UpdateProviderInfoWithSelectedGroup()
		{
			Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> dictionary = new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>();
			// With no existing provider info, the group is keyed to the well-known roster provider
			// and adapter. Otherwise the first existing key is reused and any other entries are
			// dropped.
			if (Editor.ProviderInfo == null)
			{
				dictionary.Add(new Tuple<VDCProvider, IVDCAdapter>(VDCProvider.Roster, VDCAdapter.WellKnownRoster), m_selectedGroup);
			}
			else
			{
				Tuple<VDCProvider, IVDCAdapter> key = Editor.ProviderInfo.First().Key;
				dictionary.Add(key, m_selectedGroup);
			}
			Editor.ProviderInfo = dictionary;
		}

		private void HandlerPictureChanged(XPContactEditor a_xpContactEditor, PropertyChangedEventArgs a_propertyChangedEventArgs)
		{
			// The cache is cleared before the change is raised, so the getter rebuilds the bitmap
			// from the editor's new picture.
			m_picture = null;
			RaisePropertyChanged<ImageSource>(PictureProperty);
		}

		private void ExecuteClearPicture(object a_param)
		{
			ClearPicture();
		}

		private void ExecuteSelectPicture(object a_param)
		{
			SelectPictureAndSave();
		}

		/// <summary>
		/// Errors are first written to the editor's error message and then rethrown. Because the
		/// method is async void, the rethrown exception goes to the synchronization context, not
		/// back to the command.
		/// </summary>
		private async void SelectPictureAndSave()
		{
			try
			{
				string filename = GetFilename();
				// A cancelled dialog gives an empty string and leaves the picture unchanged.
				if (string.IsNullOrEmpty(filename))
				{
					return;
				}
				byte[] pictureBytes = await GetPictureAndSave(filename);
				// A null result means reading the file failed, and GetPictureAndSave has already
				// set the error message.
				if (pictureBytes != null)
				{
					await Editor.SetAndScalePictureAsync(pictureBytes);
				}
			}
			catch (Exception ex)
			{
				Editor.ErrorMessage = ex.Message;
				throw;
			}
		}

		private void SearchContact(FrameworkElement a_frameworkElement)
		{
			Window contactFinder = null;
			// Show relies on a recipient of this message having assigned the window through the
			// callback during Send. CopyContactData is handed over as the callback that receives
			// an XPContact.
			Messenger.Default.Send(new CreateFindContactPopupCallbackMessage(a_frameworkElement, delegate(Window a_w)
			{
				contactFinder = a_w;
			}, CopyContactData));
			contactFinder.Show();
		}

		private async void CopyContactData(XPContact a_contact)
		{
			try
			{
				// Each field takes the source's raw value, or null when the source field is null,
				// so values already typed are overwritten. Contact numbers, e-mail and XMPP fields
				// are cast to VDCField before RawValue is read, and Birthday uses Value.
				Editor.EditableContact.Name = a_contact.BaseContact.Name?.RawValue;
				Editor.EditableContact.FirstName = a_contact.BaseContact.FirstName?.RawValue;
				Editor.EditableContact.Salutation = a_contact.BaseContact.Salutation?.RawValue;
				Editor.EditableContact.Title = a_contact.BaseContact.Title?.RawValue;
				Editor.EditableContact.Position = a_contact.BaseContact.Position?.RawValue;
				Editor.EditableContact.Company = a_contact.BaseContact.Company?.RawValue;
				Editor.EditableContact.Department = a_contact.BaseContact.Department?.RawValue;
				Editor.EditableContact.Street = a_contact.BaseContact.Street?.RawValue;
				Editor.EditableContact.PostalCode = a_contact.BaseContact.PostalCode?.RawValue;
				Editor.EditableContact.City = a_contact.BaseContact.City?.RawValue;
				Editor.EditableContact.Country = a_contact.BaseContact.Country?.RawValue;
				Editor.EditableContact.CnoCompany = ((VDCField)a_contact.BaseContact.CnoCompany)?.RawValue;
				Editor.EditableContact.CnoMobile = ((VDCField)a_contact.BaseContact.CnoMobile)?.RawValue;
				Editor.EditableContact.CnoPrivate = ((VDCField)a_contact.BaseContact.CnoPrivate)?.RawValue;
				Editor.EditableContact.CnoOther = ((VDCField)a_contact.BaseContact.CnoOther)?.RawValue;
				Editor.EditableContact.CnoOther2 = ((VDCField)a_contact.BaseContact.CnoOther2)?.RawValue;
				Editor.EditableContact.CnoFax = ((VDCField)a_contact.BaseContact.CnoFax)?.RawValue;
				Editor.EditableContact.CnoFax2 = ((VDCField)a_contact.BaseContact.CnoFax2)?.RawValue;
				Editor.EditableContact.EMail1 = ((VDCField)a_contact.BaseContact.EMail1)?.RawValue;
				Editor.EditableContact.EMail2 = ((VDCField)a_contact.BaseContact.EMail2)?.RawValue;
				Editor.EditableContact.EMail3 = ((VDCField)a_contact.BaseContact.EMail3)?.RawValue;
				Editor.EditableContact.Web = a_contact.BaseContact.Web?.RawValue;
				Editor.EditableContact.XmppAddress = ((VDCField)a_contact.BaseContact.XmppAddress)?.RawValue;
				Editor.EditableContact.Birthday = a_contact.BaseContact.Birthday?.Value;
				Editor.EditableContact.Note = a_contact.BaseContact.Note?.RawValue;
				Editor.EditableContact.DisplayName = a_contact.BaseContact.DisplayName?.RawValue;
				// Without a source picture, the current picture is kept.
				if (a_contact.Picture != null)
				{
					await Editor.SetAndScalePictureAsync(a_contact.Picture);
				}
				// Raising Editor makes bindings read the copied fields again.
				RaisePropertyChanged<XPContactEditor>("Editor");
			}
			catch (Exception ex)
			{
				Editor.ErrorMessage = ex.Message;
				throw;
			}
		}

		private async Task<byte[]> GetPictureAndSave(string a_filename)
		{
			try
			{
				// The file is read in 5000-byte chunks. For example, a 12000-byte file is read as
				// 5000, 5000 and 2000 bytes, and then a read of 0 ends the loop.
				byte[] buffer = new byte[5000];
				using (MemoryStream ds = new MemoryStream())
				{
					using (FileStream fs = File.OpenRead(a_filename))
					{
						int bytesRead;
						while ((bytesRead = await fs.ReadAsync(buffer, 0, buffer.Length)) != 0)
						{
							await ds.WriteAsync(buffer, 0, bytesRead);
						}
					}
					ds.Position = 0L;
					return ds.ToArray();
				}
			}
			catch (Exception ex)
			{
				// Failures become a null result with the error message set, and they are not
				// rethrown.
				Editor.ErrorMessage = ex.Message;
			}
			return null;
		}

		private string GetFilename()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				CheckFileExists = true,
				CheckPathExists = true,
				InitialDirectory = GetPictureDirectory(),
				Filter = string.Format("{0} (*.bmp,*.gif,*.jpg,*.jpeg,*.png)|*.bmp;*.gif;*.jpg;*.jpeg;*.png|{1} (*.*)|*.*", Resource.ContactEditor_Pictures, Resource.ContactEditor_AllFiles)
			};
			// ShowDialog returns a nullable bool, and both null and false count as cancel.
			if (!openFileDialog.ShowDialog().GetValueOrDefault())
			{
				return string.Empty;
			}
			return openFileDialog.FileName;
		}

		private string GetPictureDirectory()
		{
			try
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			}
			catch (Exception)
			{
				// If the folder lookup fails, the dialog gets an empty initial directory.
				return string.Empty;
			}
		}

		private void ClearPicture()
		{
			try
			{
				// Unlike the select path, errors here are only reported and not rethrown.
				Editor.ClearPicture();
			}
			catch (Exception ex)
			{
				Editor.ErrorMessage = ex.Message;
			}
		}
	}
}
