/*
 * Sets up a Graph client for one user, checks the user settings and starts the calendar sync when
 * the client connects through this service. All later calls pass through to the shared
 * Office365Functions and Office365CalendarFunctions helpers. The m_disposed flag carries the
 * service's state: any failure during Initialize, or a disposed synchronizer seen by
 * IsConnectionAlive, sets it. Once set, Initialize does nothing and IsConnectionAlive reports
 * false. Initialize has to run before the sync exists, and Deinitialize closes it again.
 */
using CALBEREL.Atlas.ExternalProcess.Process;
using CALBEREL.Atlas.ExternalProcess.Shared;
using CALBEREL.Office365.CalendarSync.Graph;
using CALBEREL.Office365.ClientSync.Calendar;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPhone.ClientSync.Calendar;
using Microsoft.Graph;
using System;
using System.ServiceModel;
using System.Windows.Forms;

namespace CALBEREL.Office365.ClientSync.Calendar
{
	/// <summary>
	/// Implements the <see cref="IClientCalendarSynchronizationService"/>.
	/// </summary>
	/// <remarks>
	/// This executable just wraps all functionality needed for the calendar sync of Office365.
	/// Class functionality includes authorization and calendar synchronization.
	/// The client is being notified by ClientConnector and works inside an own process to assure
	/// the calendar of this user is  being synchonized.
	/// </remarks>
	[ServiceBehavior(IncludeExceptionDetailInFaults = true)]
	public class Office365CalendarSynchronizationService : ATServiceBase, IClientCalendarSynchronizationService, IATIsAlive
	{
		/// <summary>
		/// An empty nested subclass that adds no members to Office365CalendarFunctions.
		/// </summary>
		public class Office365 : Office365CalendarFunctions
		{

		}
		public const string DefaultAccount = "Me";
		public const string DefaultSynchronizerAppName = "XpClientSyncOffice365Calendar";

		#region Private member
		/// <summary>
		/// Only CloseCalendarSyncSynchronized takes this lock; no other path in this class is
		/// guarded by it.
		/// </summary>
		private readonly object m_lock = new object();
		/// <summary>
		/// Nothing in this class sets it back to false, so the state is final for the process.
		/// </summary>
		private bool m_disposed = false;
		private ClientSyncCalendarUserData m_clientSyncUserData;
		/// <summary>
		/// Keeps the default of 30 days until Initialize stores the caller's value, which
		/// StartCalendarSync then reads.
		/// </summary>
		private int m_syncDays = 30;

		/// <summary>
		/// A single instance is reused for every category sync, so consecutive colour picks come
		/// from one sequence.
		/// </summary>
		private Random m_categoryColorRandom = new Random();
		#endregion Private member

		#region IClientCalendarSynchronizationService
		/// <summary>
		/// Each failure marks the service disposed before it throws. Only a failed sync start also
		/// signals the process to shut down. A repeated call after a successful one runs the whole
		/// setup again, because the flag stays false.
		/// </summary>
		public void Initialize(ClientSyncCalendarUserData a_userData, int a_syncDays)
		{
			if (m_disposed)
				return;

			if (a_userData == null)
			{
				m_disposed = true;
				throw new Exception("Invalid argument(UserData is null)");
			}

			// The Email passed here is the caller's value, even when it is still empty.
			GraphClientHelperManager2.GetInstance(Logger)
				.CreateServiceClient(a_userData.AppId, a_userData.TenantId, a_userData.PermissionsScope, a_userData.Email);

			// The username is read from the same singleton, so this can only happen after
			// CreateServiceClient has run.
			if (string.IsNullOrEmpty(a_userData.Email))
				a_userData.Email = GraphClientHelperManager2.GetInstance(Logger).GetUsername();

			GraphServiceClient graphClient = GraphClientHelperManager2.GetInstance(Logger).GraphClient;
			if (graphClient == null)
			{
				m_disposed = true;
				throw new Exception("ServiceClient is null");
			}

			// Must be stored before StartCalendarSync, which reads the field and not the
			// parameter.
			m_syncDays = a_syncDays;

			m_clientSyncUserData = a_userData;

			// Validation runs on the stored data, so the Email filled in above is already part of
			// what is checked.
			if (!areUserSettingsValid(m_clientSyncUserData))
			{
				m_disposed = true;
				throw new Exception("Found invalid user data.");
			}

			if (!StartCalendarSync(graphClient, m_clientSyncUserData))
			{
				m_disposed = true;
				SignalShutdown();
				throw new Exception("Start calendar sync failed.");
			}
		}

		public string GetUsername()
		{
			return Office365CalendarFunctions.GetUsername(Logger);
		}

		/// <summary>
		/// Adds contacts one after another, awaiting each. The first exception ends the loop and is
		/// logged, and the method returns null in every case.
		/// </summary>
		public async System.Threading.Tasks.Task<Contact> CreateContacts()
		{
			try
			{
				if (GraphClientHelperManager2.GetInstance(Logger).GraphClient == null)
					throw new Exception("ServiceClient is null");

				GraphClientHelperManager2 graphCLientHelper = GraphClientHelperManager2.GetInstance(Logger);
				// The range 101 to 500 gives 400 contacts. The "D3" format keeps the numbers three
				// digits wide, so i = 101 yields "Vorname 101".
				for (int i = 101; i < 501; i++)
				{
					Contact contact = new Contact();

					contact.Birthday = new DateTimeOffset(new DateTime(1980, 04, 15));
					contact.GivenName = "Vorname " + i.ToString("D3");
					contact.Initials = "VN";
					contact.MiddleName = "Maria";
					contact.NickName = "Spitzname " + i.ToString("D3");
					contact.Surname = "Nachname " + i.ToString("D3");
					contact.Title = "Title " + i.ToString("D3");
					contact.YomiGivenName = "YOMIVorname " + i.ToString("D3");
					contact.YomiSurname = "YOMINachname " + i.ToString("D3");
					contact.YomiCompanyName = "YomiCompanyName " + i.ToString("D3");
					contact.Generation = "Namenzusatz/Generation";
					contact.ImAddresses = new System.Collections.Generic.List<string>() { "IMAdresse" };
					contact.JobTitle = "JobTItle";
					contact.CompanyName = "CompanyName";
					contact.Department = "Department";
					contact.Profession = "Profession";
					contact.OfficeLocation = "Office Location";
					contact.BusinessHomePage = "Businesshomepage.net";
					contact.AssistantName = "AssistantName";
					contact.Manager = "Manager";
					contact.HomePhones = new System.Collections.Generic.List<string>() { "Homephone 1", "Homephone 2" };
					contact.MobilePhone = "Mobilenumber";
					contact.BusinessPhones = new System.Collections.Generic.List<string>() { "businessPhone 1", "businessPhone 2" };
					contact.SpouseName = "SpouseName";
					contact.PersonalNotes = "Kontaktnotiz";

					contact.EmailAddresses = new System.Collections.Generic.List<EmailAddress>() {
						new EmailAddress(){ Address = "contact1@mail.example", Name="contact1@mail.example"},
						new EmailAddress(){ Address = "contact2@mail.example", Name="contact2@mail.example"}
					};
					contact.HomeAddress = new PhysicalAddress();
					contact.HomeAddress.City = "HomeCity";
					contact.HomeAddress.CountryOrRegion = "HomeCountryOrRegion";
					contact.HomeAddress.PostalCode = "HomePLZ";
					contact.HomeAddress.State = "HomeState";
					contact.HomeAddress.Street = "HomeStreet";
					contact.BusinessAddress = new PhysicalAddress();
					contact.BusinessAddress.City = "BusinessCity";
					contact.BusinessAddress.CountryOrRegion = "BusinessCountryOrRegion";
					contact.BusinessAddress.PostalCode = "BusinessPLZ";
					contact.BusinessAddress.State = "BusinessState";
					contact.BusinessAddress.Street = "BusinessStreet";
					contact.OtherAddress = new PhysicalAddress();
					contact.OtherAddress.City = "OtherCity";
					contact.OtherAddress.CountryOrRegion = "OtherCountryOrRegion";
					contact.OtherAddress.PostalCode = "OtherPLZ";
					contact.OtherAddress.State = "OtherState";
					contact.OtherAddress.Street = "OtherStreet";

					await graphCLientHelper.GraphClient.Me.Contacts
						.Request()
						.AddAsync(contact);
				}
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return null;
		}

		public async System.Threading.Tasks.Task<string> GetContacts(IUserContactsCollectionRequest a_nextPageRequest = null)
		{
			return await Office365Functions.GetContacts(a_nextPageRequest, Logger);
		}

		public void ForceUpdate()
		{
			try
			{
				// The returned task is not awaited. This catch only sees exceptions raised before
				// the first await inside GetContacts; later ones stay on the discarded task.
				GetContacts();
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
		}

		public async System.Threading.Tasks.Task<string> CreateEvent(CALBEREL.XPhone.ClientSync.Office365XPhoneMeetingData a_office365XPhoneMeetingData)
		{
			return await Office365Functions.CreateEvent(a_office365XPhoneMeetingData, Logger);
		}

		public async System.Threading.Tasks.Task<string> CreateCallNotificationMail(CALBEREL.XPhone.ClientSync.Office365CallNotificationData a_office365CallNotificationData)
		{
			return await Office365Functions.CreateCallNotificationMail(a_office365CallNotificationData, Logger);
		}

		public async System.Threading.Tasks.Task SyncCategories(System.Collections.Generic.List<string> a_xphoneCategories)
		{
			// The lambda lets the helper ask for a fresh random colour each time it needs one.
			await Office365Functions.SyncCategories(a_xphoneCategories, () => { return GetRandomCategoryColor(); }, Logger);
		}

		public void Deinitialize()
		{
			CloseCalendarSync();
		}

		public bool IsConnectionAlive()
		{
			if(m_disposed) { return false; }

			try
			{
				// A disposed synchronizer marks this service disposed and signals shutdown, so
				// every later call returns false at once.
				if (CALBEREL.Office365.CalendarSync.CalendarSynchronizer.Instance.IsDisposed)
				{ 
					m_disposed = true;
					SignalShutdown();
					return false;
				}
				return true;
			}
			catch { }

			return false;

		}

		public void RegisterOrUpdateUser(ClientSyncCalendarUserData a_userData)
		{
			// not used
		}

		public void StartSynchronizeCategories(CALBEREL.Atlas.ATGuid a_userGuid, ClientSyncCalendarUserData a_userSettings)
		{
			// not used
		}

		public void UnregisterUser(CALBEREL.Atlas.ATGuid a_userGuid)
		{
			// not used
		}
		#endregion

		#region - Help functions
		public bool ShowMailboxUser(Microsoft.Graph.GraphServiceClient a_serviceClient, Atlas.Log.IATLog a_log)
		{
			if (Office365MailboxSettings.ShowMailboxUser(a_serviceClient, a_log)) { return true; }

			// The message box appears only when the mailbox lookup fails.
			MessageBox.Show("Unable to retrieve current mailbox user...");
			return false;
		}
		#endregion

		#region - Dtor
		protected override void OnDispose()
		{
			Logger.INFO("MapiCalendarSynchronizationService.OnDispose() Disposing...");

			// Disposing only signals shutdown; it does not close the calendar sync itself.
			SignalShutdown();
		}
		#endregion

		#region - private methods
		private CategoryColor GetRandomCategoryColor()
		{
			CategoryColor result = CategoryColor.Preset0;
			try
			{
				var values = Enum.GetValues(typeof(CategoryColor));
				// Next(Length) returns an index from 0 to Length - 1, so every defined colour can
				// be chosen. On an exception the result stays Preset0.
				result = (CategoryColor)values.GetValue(m_categoryColorRandom.Next(values.Length));
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return result;
		}
		#endregion

		#region - IClientCalendarSynchronizationService - protected methods
		protected bool StartCalendarSync(GraphServiceClient graphClient, ClientSyncCalendarUserData a_clientSyncUser)
		{
			return Office365CalendarFunctions.StartCalendarSync(graphClient, a_clientSyncUser, m_syncDays, null, Logger);
		}

		protected bool CloseCalendarSync()
		{
			return Office365CalendarFunctions.CloseCalendarSync(Logger);
		}

		protected bool CloseCalendarSyncSynchronized()
		{
			// Lets concurrent callers of this variant close the sync one at a time.
			lock (m_lock)
			{
				return CloseCalendarSync();
			}
		}
		#endregion

		#region - Helper functions
		/// <summary>
		/// Evaluated on every access, so it always returns the current Log.Write.
		/// </summary>
		protected Atlas.Log.IATLog Logger => Log.Write;

		protected static void SignalShutdown()
		{
			Office365CalendarProcessHelper.Instance.SignalShutdown();
		}

		private bool areUserSettingsValid(ClientSyncCalendarUserData clientSyncUser)
		{
			return Office365Functions.AreUserSettingsValid(clientSyncUser, Logger);
		}
		#endregion

	}

}
