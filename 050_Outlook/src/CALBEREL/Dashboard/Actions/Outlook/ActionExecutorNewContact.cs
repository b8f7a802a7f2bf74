/*
 * Opens a new Outlook contact form pre-filled with phone numbers, in response to a dashboard
 * action string. Execute parses the string with VcfServices and starts Outlook through late-bound
 * COM. If CreateNewData is non-empty, the contact is created inside the folder it identifies;
 * otherwise a default contact item is created. Company, mobile and fax numbers are then copied
 * onto the contact and the form is shown. Errors are logged rather than thrown, and the COM locals
 * are handed to ComServices.ReleaseComObject in the finally block.
 */
using CALBEREL.DashboardLibrary;
using System;
using System.Collections.Generic;

namespace CALBEREL.Dashboard.Actions.Outlook
{
	public class ActionExecutorNewContact : IDashboardActionExecutor
	{
		public string ApplicationID
		{
			get { return "MSOUTLOOK"; }
		}

		public string ActionID
		{
			get { return "NewContact"; }
		}

		public void Execute(string actionString)
		{
			Execute(actionString, string.Empty);
		}

		public void Execute(string actionString, string data)
		{
			if (string.IsNullOrEmpty(actionString))
			{
				Log.Common.ERROR(CreateMessage("ActionString is null or empty"));
				return;
			}
			Log.Common.INFO(CreateMessage("called with ActionString: '{0}'"), new List<object> { actionString });
			var vcfService = VcfServices.Parse(actionString);
			// These are declared outside the try so the finally block can release whichever ones
			// were assigned; any that were never reached stay null.
			dynamic outlookApp = null;
			dynamic contactItem = null;
			dynamic nameSpace = null;
			dynamic folder = null;
			dynamic items = null;

			try
			{
				// Passing true makes GetTypeFromProgID throw when Outlook is not registered, and
				// the catch below logs that exception.
				outlookApp = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application", true));
				Log.Common.INFO(CreateMessage("Instance of OutlookApp created successfully - Try to get Namespace 'MAPI'"));
				nameSpace = outlookApp.GetNamespace("MAPI");
				Log.Common.INFO(CreateMessage("Instance of Namespace 'MAPI' created successfully"));

				// A non-empty CreateNewData is expected to look like "folderId|storeId"; for
				// example, "A1|B2" yields folder "A1" in store "B2".
				if (IsAdapterFromLocalVDir(vcfService.CreateNewData))
				{
					Log.Common.INFO(CreateMessage("Adapter belongs to local VDir"));
					var folderId = GetFolderId(vcfService.CreateNewData);
					var storeId = GetStoreId(vcfService.CreateNewData);

					Log.Common.INFO(CreateMessage("Try to get Outlook Folder by FolderId: '{0}' and StoreId: '{1}'"), new List<object> { folderId, storeId });
					folder = nameSpace.GetFolderFromID(folderId, storeId);
					if (folder == null)
					{
						Log.Common.ERROR(CreateMessage("olNameSpace.GetFolderFromID returned null!"));
						return;
					}
					items = folder.Items;
					if (items == null)
					{
						Log.Common.ERROR(CreateMessage("olMapiFolder.Items returned null!"));
						return;
					}
					// Items.Add creates the item inside the chosen folder.
					contactItem = items.Add();
				}
				else
				{
					Log.Common.INFO(CreateMessage("Adapter belongs to server VDir"));
					const int olContactItem = 2;
					// Without a target folder, CreateItem builds a standalone contact item.
					contactItem = outlookApp.CreateItem(olContactItem);
				}

				if (contactItem == null)
				{
					Log.Common.ERROR(CreateMessage("failed to create Outlook ContactItem!"));
					return;
				}
				Log.Common.INFO(CreateMessage("Outlook ContactItem created successfully - Try to fill properties BusinessTelephoneNumber: '{0}' MobileTelephoneNumber: '{1}' BusinessFaxNumber: '{2}'"), new object[] { vcfService.CnoCompany, vcfService.CnoMobile, vcfService.CnoFax });
				contactItem.BusinessTelephoneNumber = vcfService.CnoCompany;
				contactItem.MobileTelephoneNumber = vcfService.CnoMobile;
				contactItem.BusinessFaxNumber = vcfService.CnoFax;
				// Display(false) shows the form non-modally, so Execute continues while the user
				// edits; nothing here saves the item.
				contactItem.Display(false);
				Log.Common.INFO(CreateMessage("Contact created and properties filled successfully - ActionString: '{0}'"), new List<object> { actionString });
			}
			catch (Exception ex)
			{
				Log.Common.ERROR(ex);
			}
			finally
			{
				// The innermost objects are released first and the Application last, the reverse
				// of the order they were obtained.
				ComServices.ReleaseComObject(contactItem, items, folder, nameSpace, outlookApp);
			}
		}

		private string CreateMessage(string detailMessage)
		{
			return "Outlook ActionExecutorNewContact - " + detailMessage;
		}

		private bool IsAdapterFromLocalVDir(string createNewData)
		{
			// This test matches the one in GetFolderId, so the local-folder branch runs only when
			// there is data to split.
			return !string.IsNullOrEmpty(createNewData);
		}

		private string GetFolderId(string createNewData)
		{
			if (string.IsNullOrEmpty(createNewData))
				return string.Empty;
			return createNewData.Split('|')[0];
		}

		private string GetStoreId(string createNewData)
		{
			// Index 1 requires at least one '|' in the value; the text after the first '|' is the
			// store ID.
			return createNewData.Split('|')[1];
		}

		/// <summary>
		/// This method is not implemented here.
		/// </summary>
		public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
		{
			throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
		}
	}
}
