/*
 * A fax settings page view model: Initialize copies the fax, workplace and master data values from
 * the XPConfigModel configuration component into bindable properties, and the user then edits them
 * through WPF bindings. Editable setters mark the page dirty only once Initialize has finished, so
 * loading values never counts as a change. A bool message on the Configuration token triggers the
 * save path, which copies the edited properties into a snapshot of the fax settings and commits it
 * to the server. The page then answers with itself on the same token. Connection and other
 * failures are logged and published as Exception messages on the ErrorMessage token, and Cleanup
 * removes the messenger subscription.
 */
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight;
using CALBEREL.Atlas;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using CALBEREL.Atlas.TPL;
using Enums = CALBEREL.XPhone.Enums;
using Atlas = CALBEREL.Atlas;
using Log = CALBEREL.Atlas.Log;
using UMS = CALBEREL.Atlas.UMS;
using Model = CALBEREL.XPhone.Model;
using User = CALBEREL.Atlas.User;
using Print = CALBEREL.XpFaxShared.Print;
using ClientConfig = CALBEREL.Atlas.ClientConfig;

namespace CALBEREL.XPhone.ViewModels
{
	internal sealed class CtrlFaxViewModel : ViewModelBase
	{
		public CtrlFaxViewModel()
		{
			// The handler runs for every bool sent on the Configuration token while this instance
			// is registered. It is an async lambda, so any exception must be caught inside it:
			// nothing awaits it from outside.
			Messenger.Default.Register<bool>(this, Enums.MessengerToken.Configuration, async a_o =>
			{
				// Saving changes on the server model
				// ===================================================================================================

				try
				{
					// A false message, or a true one with no edits since the last save, skips the
					// commit and goes straight to the reply below.
					if (a_o && this.m_isDirty == true)
					{
						// Only the two online states may commit. Any other state throws
						// ServerNotAvailable, which the first catch turns into the no-connection
						// message. Because this throw comes before m_isDirty is cleared, the edits
						// stay pending for a later save.
						if (XPConfigModel.Instance.State != Model.XPClientState.OnlineAndRunning
							&& XPConfigModel.Instance.State != Model.XPClientState.OnlineWithErrors)
						{
							XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", XPConfigModel.Instance.State);
							throw Atlas.Connection.ATConnectionException.ServerNotAvailable();
						}

						// The edits go into a snapshot, and only CommitChangesAsync pushes them to
						// the server. If the component or its Fax is null, nothing is committed,
						// yet m_isDirty is still cleared below.
						var a_fax = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>()?.Fax.GetSnapshot();
						if (a_fax != null)
						{
							// Update this component model with the changed values
							// ---------------------------------------------------------------------------------------

							a_fax.Headline                   = this.Headline;

							if (this.SelectedCoverpage != null) a_fax.ActiveCoverPage = this.SelectedCoverpage.Guid; //Set it only if not null -> case if fax-coverpage has been deleted on the server

							a_fax.NotificationIfSuccessSend  = this.AllowSucceededNotification;
							a_fax.NotificationIfFailed       = this.AllowFailureNotification;
							a_fax.NotificationWithAttachment = this.AllowAttachmentNotification;
							a_fax.FaxCreation                = this.SelectedFormatCreation;
							a_fax.FaxReceiptSource           = this.SelectedForwardingSource;
							a_fax.FaxReceiptEmailList        = this.EmailList;
							a_fax.SmsNotification            = this.AllowSmsNotification;

							// Commit changed values to server
							// ---------------------------------------------------------------------------------------

							await a_fax.CommitChangesAsync(true).ContinueWithThreadPool();
						}

						// This is reached only after the commit has completed, so a commit that
						// throws leaves the page dirty.
						this.m_isDirty = false;
					}

					// The reply is sent whenever no exception occurs, including when the message
					// was false or nothing was saved.
					Messenger.Default.Send(this, Enums.MessengerToken.Configuration);
				}
				catch (Atlas.Connection.ATConnectionException ex)
				{
					XPConfigLog.Main.ERROR(ex);
					// Connection failures are reported with the localized no-connection text
					// rather than the exception's own message. Source carries the token name so
					// receivers can tell which page raised it.
					Messenger.Default.Send(new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = Enums.MessengerToken.Configuration.ToString() }, Enums.MessengerToken.ErrorMessage);
				}
				catch (Exception ex)
				{
					XPConfigLog.Main.ERROR(ex);
					Messenger.Default.Send(new Exception(ex.GetDetailedMessage()) { Source = Enums.MessengerToken.Configuration.ToString() }, Enums.MessengerToken.ErrorMessage);
				}
			});
		}

		/// <summary>
		/// The command is created lazily on the first read and then reused. The command parameter
		/// is passed through as the owner Window.
		/// </summary>
		public ICommand OpenFaxSettingsCommand => this.m_openFaxSettingsCommand ?? (this.m_openFaxSettingsCommand = new RelayCommand<Window>(this.OpenFaxSettings));

		/// <summary>
		/// Read-only-for-the-view flags like this one share a pattern: the equality check skips the
		/// assignment and the PropertyChanged event when the value is unchanged.
		/// </summary>
		public bool IsSmsFeatureAvailable
		{
			get => this.m_isSmsFeatureAvailable;
			internal set
			{
				if (this.m_isSmsFeatureAvailable == value) return;
				this.m_isSmsFeatureAvailable = value;
				this.RaisePropertyChanged(() => this.IsSmsFeatureAvailable);
			}
		}

		public string FaxNumber
		{
			get => this.m_faxNumber;
			internal set
			{
				if (this.m_faxNumber == value) return;
				this.m_faxNumber = value;
				this.RaisePropertyChanged(() => this.FaxNumber);
			}
		}

		public string FaxClient
		{
			get => this.m_faxClient;
			internal set
			{
				if (this.m_faxClient == value) return;
				this.m_faxClient = value;
				this.RaisePropertyChanged(() => this.FaxClient);
			}
		}

		/// <summary>
		/// Editable properties like this one set m_isDirty only when m_isInitialized is true. The
		/// assignments made inside Initialize therefore never trigger a save.
		/// </summary>
		public string Headline
		{
			get => this.m_headline;
			set
			{
				if (this.m_headline == value) return;
				this.m_headline = value;
				this.RaisePropertyChanged(() => this.Headline);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		public bool IsHeadlineEnabled
		{
			get => this.m_isHeadlineEnabled;
			internal set
			{
				if (this.m_isHeadlineEnabled == value) return;
				this.m_isHeadlineEnabled = value;
				this.RaisePropertyChanged(() => this.IsHeadlineEnabled);
			}
		}

		/// <summary>
		/// Unlike the other setters, this one has no equality check and raises PropertyChanged on
		/// every assignment.
		/// </summary>
		public IReadOnlyList<UMS.UMSFaxCoverPage> Coverpages
		{
			get => this.m_coverpages;
			private set
			{
				this.m_coverpages = value;
				this.RaisePropertyChanged(() => this.Coverpages);
			}
		}

		/// <summary>
		/// The selection is one of the Coverpages entries. A null value means no match was found
		/// when loading, and the save path then keeps the server's ActiveCoverPage.
		/// </summary>
		public UMS.UMSFaxCoverPage SelectedCoverpage
		{
			get => this.m_selectedCoverpage;
			set
			{
				if (this.m_selectedCoverpage == value) return;
				this.m_selectedCoverpage = value;
				this.RaisePropertyChanged(() => this.SelectedCoverpage);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		public bool IsCoverpageSelectionEnabled
		{
			get => this.m_isCoverpageSelectionEnabled;
			internal set
			{
				if (this.m_isCoverpageSelectionEnabled == value) return;
				this.m_isCoverpageSelectionEnabled = value;
				this.RaisePropertyChanged(() => this.IsCoverpageSelectionEnabled);
			}
		}

		public bool AllowSucceededNotification
		{
			get => this.m_allowSucceededNotification;
			set
			{
				if (this.m_allowSucceededNotification == value) return;
				this.m_allowSucceededNotification = value;
				this.RaisePropertyChanged(() => this.AllowSucceededNotification);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		public bool AllowFailureNotification
		{
			get => this.m_allowFailureNotification;
			set
			{
				if (this.m_allowFailureNotification == value) return;
				this.m_allowFailureNotification = value;
				this.RaisePropertyChanged(() => this.AllowFailureNotification);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		public bool AllowAttachmentNotification
		{
			get => this.m_allowAttachmentNotification;
			set
			{
				if (this.m_allowAttachmentNotification == value) return;
				this.m_allowAttachmentNotification = value;
				this.RaisePropertyChanged(() => this.AllowAttachmentNotification);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		public bool AllowSmsNotification
		{
			get => this.m_allowSmsNotification;
			set
			{
				if (this.m_allowSmsNotification == value) return;
				this.m_allowSmsNotification = value;
				this.RaisePropertyChanged(() => this.AllowSmsNotification);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		public bool IsSmsNotificationEnabled
		{
			get => this.m_isSmsNotificationEnabled;
			internal set
			{
				if (this.m_isSmsNotificationEnabled == value) return;
				this.m_isSmsNotificationEnabled = value;
				this.RaisePropertyChanged(() => this.IsSmsNotificationEnabled);
			}
		}

		/// <summary>
		/// Changing the source also drives the e-mail list. For example, choosing UserMasterData
		/// after initialization overwrites EmailList with the master data e-mail, which through the
		/// EmailList setter also marks the page dirty. These side effects run only when the value
		/// actually changes.
		/// </summary>
		public User.ATUserUmsMailForwardingSource SelectedForwardingSource
		{
			get => this.m_selectedForwardingSource;
			set
			{
				if (this.m_selectedForwardingSource == value) return;
				this.m_selectedForwardingSource = value;
				this.RaisePropertyChanged(() => this.SelectedForwardingSource);

				if (this.m_isInitialized)
					this.m_isDirty = true;

				// The address list can only be edited when the source is Other.
				this.IsEmailListEnabled = this.SelectedForwardingSource == User.ATUserUmsMailForwardingSource.Other;

				// Choosing Other prefills the list only when it is empty, so addresses the user
				// already typed are kept. Choosing None leaves EmailList untouched.
				if(this.SelectedForwardingSource == User.ATUserUmsMailForwardingSource.UserMasterData ||
				  (this.SelectedForwardingSource == User.ATUserUmsMailForwardingSource.Other && string.IsNullOrEmpty(this.EmailList)))
				{
					var masterData = XPConfigModel.Instance.GetComponent<Model.XPComponentConfiguration>()?.MasterData;

					if(masterData != null)
					{
						this.EmailList = masterData.Email;
						// The EmailList setter already raises this event when the value changes.
						// This extra call raises it even when the master data e-mail equals the
						// current list.
						this.RaisePropertyChanged(() => this.EmailList);
					}
				}
			}
		}

		public bool IsForwardingSourceEnabled
		{
			get => this.m_isForwardingSourceEnabled;
			internal set
			{
				if (this.m_isForwardingSourceEnabled == value) return;
				this.m_isForwardingSourceEnabled = value;
				this.RaisePropertyChanged(() => this.IsForwardingSourceEnabled);
			}
		}

		public bool IsEmailListEnabled
		{
			get => this.m_isEmailListEnabled;
			internal set
			{
				if (this.m_isEmailListEnabled == value) return;
				this.m_isEmailListEnabled = value;
				this.RaisePropertyChanged(() => this.IsEmailListEnabled);
			}
		}

		public string EmailList
		{
			get => this.m_emailList;
			set
			{
				if (this.m_emailList == value) return;
				this.m_emailList = value;
				this.RaisePropertyChanged(() => this.EmailList);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		/// <summary>
		/// object.Equals compares the list references here, not their contents, so any new list
		/// instance counts as a change.
		/// </summary>
		public IReadOnlyList<string> FormatCreations
		{
			get => this.m_formatCreations;
			private set
			{
				if (object.Equals(this.m_formatCreations, value)) return;
				this.m_formatCreations = value;
				this.RaisePropertyChanged(() => this.FormatCreations);
			}
		}

		/// <summary>
		/// The selected string is written back to the fax setting's FaxCreation on save, and is one
		/// of the entries in FormatCreations.
		/// </summary>
		public string SelectedFormatCreation
		{
			get => this.m_selectedFormatCreation;
			set
			{
				if (this.m_selectedFormatCreation == value) return;
				this.m_selectedFormatCreation = value;
				this.RaisePropertyChanged(() => this.SelectedFormatCreation);

				if (this.m_isInitialized)
					this.m_isDirty = true;
			}
		}

		public bool IsFormatCreationEnabled
		{
			get => this.m_isFormatCreationEnabled;
			private set
			{
				if (this.m_isFormatCreationEnabled == value) return;
				this.m_isFormatCreationEnabled = value;
				this.RaisePropertyChanged(() => this.IsFormatCreationEnabled);
			}
		}

		public IReadOnlyList<User.ATUserUmsMailForwardingSource> MailForwardingSource
		{
			get => this.m_mailForwardingSource;
			private set
			{
				if (object.Equals(this.m_mailForwardingSource, value)) return;
				this.m_mailForwardingSource = value;
				this.RaisePropertyChanged(() => this.MailForwardingSource);
			}
		}

		/// <summary>
		/// The guard makes repeated calls no-ops after one successful run. If an exception is
		/// thrown, m_isInitialized stays false, so a later call loads everything again.
		/// </summary>
		public void Initialize()
		{
			if (this.m_isInitialized) return;
			try
			{
				var faxConfig = XPConfigModel.Instance?.GetComponent<Model.XPComponentConfiguration>();
				if (faxConfig != null)
				{
					var a_workplace = faxConfig.Workplace;
					if (a_workplace != null)
					{
						// Get IsSmsFeatureAvailable
						// ---------------------------------------------------------------------------------------
						this.IsSmsFeatureAvailable = a_workplace.HasFeature(Atlas.License.ATFeature.Sms);

						// Integration types other than these three leave FaxClient at its current
						// value.
						switch (a_workplace.IntegrationTypeFax)
						{
							case Atlas.Template.ATTemplateIntegrationTypes.Groupware:
								this.FaxClient = Properties.Resource.ConfigurationFax_FaxClientGroupware;
								break;

							case Atlas.Template.ATTemplateIntegrationTypes.Commander:
							case Atlas.Template.ATTemplateIntegrationTypes.CommanderLight:
								this.FaxClient = Properties.Resource.ConfigurationFax_FaxClientCommander;
								break;
						}
					}


					var a_fax = faxConfig.Fax;
					// FaxNumber comes from the fax settings when the calling number source is
					// Other, otherwise from the user's master data.
					if (a_fax != null)
					{
						// Update this component model with the changed values
						// ---------------------------------------------------------------------------------------
						this.FaxNumber                      = a_fax.FaxCallingNumberSource == User.ATUserUmsCallingNumberSource.Other ? a_fax.FaxNumber : faxConfig.MasterData.FaxNumber;
						this.Headline                       = a_fax.Headline;
						this.IsHeadlineEnabled              = a_fax.AllowUserToModifyHeadLine;
						this.Coverpages                     = a_fax.Coverpages;
						// The cover page is matched by Guid. If the stored ActiveCoverPage is not
						// in the list, the selection is null.
						this.SelectedCoverpage              = this.Coverpages.FirstOrDefault(a_c => a_c.Guid == a_fax.ActiveCoverPage);
						this.IsCoverpageSelectionEnabled    = a_fax.AllowChangeCoverpage;
						this.AllowSucceededNotification     = a_fax.NotificationIfSuccessSend;
						this.AllowFailureNotification       = a_fax.NotificationIfFailed;
						this.AllowAttachmentNotification    = a_fax.NotificationWithAttachment;
						// The format choices are a fixed two-entry list, and
						// SelectedFormatCreation is expected to hold one of them.
						this.FormatCreations                = new List<string>() { "Client", "Server" };
						this.SelectedFormatCreation         = a_fax.FaxCreation;
						this.IsFormatCreationEnabled        = a_fax.AllowUserToModifyFaxCreation;
						// The order matters: this setter may put the master data e-mail into
						// EmailList, but the assignment two lines below then replaces it with the
						// stored FaxReceiptEmailList.
						this.SelectedForwardingSource       = a_fax.FaxReceiptSource;
						// The source selector is enabled if the user may receive receipts at
						// either their own address or another address.
						this.IsForwardingSourceEnabled      = a_fax.FaxReceiptAllowUserReceiptToOwnMailAddress || a_fax.FaxReceiptAllowUserReceiptToOtherMailAddress;
						this.EmailList                      = a_fax.FaxReceiptEmailList;
						this.AllowSmsNotification           = a_fax.SmsNotification;
						this.IsSmsNotificationEnabled       = a_fax.AllowUserToModifySMSNotification;

						// The option list always starts with None, and each permission adds one
						// entry. For example, own address allowed and other address denied gives
						// [None, UserMasterData].
						var mailForwardingSource = new List<User.ATUserUmsMailForwardingSource>() { User.ATUserUmsMailForwardingSource.None };
						if (a_fax.FaxReceiptAllowUserReceiptToOwnMailAddress)
						{
							mailForwardingSource.Add(User.ATUserUmsMailForwardingSource.UserMasterData);
						}
						if (a_fax.FaxReceiptAllowUserReceiptToOtherMailAddress)
						{
							mailForwardingSource.Add(User.ATUserUmsMailForwardingSource.Other);
						}
						// The field is assigned directly, bypassing the setter's Equals check, so
						// the event below is always raised.
						this.m_mailForwardingSource = mailForwardingSource;
						this.RaisePropertyChanged(() => this.MailForwardingSource);

						// The list was just reloaded from the stored settings and may be empty.
						// When both permissions are granted and Other is selected, it is prefilled
						// again from master data. Because m_isInitialized is still false, this
						// does not mark the page dirty.
						if (a_fax.FaxReceiptAllowUserReceiptToOwnMailAddress
							&& a_fax.FaxReceiptAllowUserReceiptToOtherMailAddress
							&& string.IsNullOrEmpty(this.EmailList) 
							&& this.SelectedForwardingSource == User.ATUserUmsMailForwardingSource.Other)
						{
							var masterData = faxConfig.MasterData;
							if (masterData != null)
							{
								this.EmailList = masterData.Email;
								this.RaisePropertyChanged(() => this.EmailList);
							}
						}
					}
				}

				XPConfigLog.Main.TRACE("CtrlFaxViewModel initialized");
				// This is set last so that none of the assignments above mark the page dirty, and
				// so a failed load can be retried.
				this.m_isInitialized = true;
			}
			catch (Atlas.Connection.ATConnectionException ex)
			{
				XPConfigLog.Main.ERROR(ex);
				Messenger.Default.Send(new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = Enums.MessengerToken.Configuration.ToString() }, Enums.MessengerToken.ErrorMessage);
			}
			catch (Exception ex)
			{
				XPConfigLog.Main.ERROR(ex);
				Messenger.Default.Send(new Exception(ex.GetDetailedMessage()) { Source = Enums.MessengerToken.Configuration.ToString() }, Enums.MessengerToken.ErrorMessage);
			}
		}

		private void OpenFaxSettings(Window a_window)
		{
			try
			{
				// This name is used unless the registry key below exists.
				var printerName = "XPhone Fax";

				// OpenSubKey returns null when the key is missing, which keeps the default name.
				// When the key exists, the "Fax" value replaces the name, and the 'as string' cast
				// yields null if that value is absent or not a string.
				var key         = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\CALBEREL\XPhone50\Printers");
				if(key != null)
				{
					printerName = key.GetValue("Fax") as string;
				}

				var oHelper = new Print.PrinterSettingsHelper();
				// The owner window's native handle is passed to the printer settings helper, or
				// IntPtr.Zero when no window was supplied.
				oHelper.ChangePrinterSetting(a_window != null ? new WindowInteropHelper(a_window).Handle : IntPtr.Zero, printerName);
			}
			catch (Atlas.Connection.ATConnectionException ex)
			{
				XPConfigLog.Main.ERROR(ex);
				Messenger.Default.Send(new Exception(Properties.Resource.Configuration_NoServerConnection) { Source = Enums.MessengerToken.Configuration.ToString() }, Enums.MessengerToken.ErrorMessage);
			}
			catch (Exception ex)
			{
				XPConfigLog.Main.ERROR(ex);
				Messenger.Default.Send(new Exception(ex.GetDetailedMessage()) { Source = Enums.MessengerToken.Configuration.ToString() }, Enums.MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Unregistering the bool Configuration handler stops the messenger from calling the save
		/// path on this instance after cleanup.
		/// </summary>
		public override void Cleanup()
		{
			Messenger.Default.Unregister<bool>(this, Enums.MessengerToken.Configuration);

			base.Cleanup();
			XPConfigLog.Main.TRACE("CtrlFaxViewModel cleaned up");
		}

		/// <summary>
		/// This is set by user edits after initialization and cleared after a successful save; it
		/// decides whether a true Configuration message commits anything.
		/// </summary>
		private bool m_isDirty;
		/// <summary>
		/// This becomes true once Initialize completes without an exception. It separates loaded
		/// values from user edits and blocks a second load.
		/// </summary>
		private bool m_isInitialized;

		private string m_faxNumber;
		private string m_faxClient;
		private ICommand m_openFaxSettingsCommand;

		private string m_headline;
		private bool m_isHeadlineEnabled;

		/// <summary>
		/// This holds the server's cover page list as given by the fax settings; SelectedCoverpage
		/// is looked up in it by Guid.
		/// </summary>
		private IReadOnlyList<UMS.UMSFaxCoverPage> m_coverpages;
		private UMS.UMSFaxCoverPage m_selectedCoverpage;
		private bool m_isCoverpageSelectionEnabled;

		private bool m_allowSucceededNotification;
		private bool m_allowFailureNotification;
		private bool m_allowAttachmentNotification;
		private bool m_allowSmsNotification;
		private bool m_isSmsNotificationEnabled;

		private bool m_isEmailListEnabled;
		private bool m_isForwardingSourceEnabled;
		private User.ATUserUmsMailForwardingSource m_selectedForwardingSource;
		private string m_emailList;

		private IReadOnlyList<string> m_formatCreations;
		private string m_selectedFormatCreation;
		private bool m_isFormatCreationEnabled;

		/// <summary>
		/// This is built in Initialize from the two receipt permissions, with None always included.
		/// </summary>
		private IReadOnlyList<User.ATUserUmsMailForwardingSource> m_mailForwardingSource;

		private bool m_isSmsFeatureAvailable;
	}
}
