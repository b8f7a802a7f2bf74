/*
 * Drives the MSOUTLOOK and NOTES executors through COM objects enabled by
 * TestSupport.ComActivation and through a recorder program. A new contact is filled from the
 * contact's phone fields, and an open action shows or launches the matching item. The Notes
 * program path is written under HKLM and deleted in finally. The Registry collection keeps these
 * tests serial with the other dashboard tests.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CALBEREL.DashboardLibrary;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Xunit;

namespace Dashboard.Tests
{
    [Collection("Registry")]
    public class HostTests
    {
        /// <summary>
        /// Unlike the helper in ActionTests, this one asserts that the action is valid, so a test
        /// fails at the action rather than passing null to an executor.
        /// </summary>
        private static string ActionString(string a_appId, string a_actionId, IDashboardContact a_contact)
        {
            IDashboardAction action = AppLink.Factory().GetAction(a_appId, a_actionId);
            IDashboardContext context = action.CreateContext(a_contact, CultureInfo.InvariantCulture);
            Assert.True(action.IsValid(context));
            return action.GetActionString(context);
        }

        [Fact]
        public void OutlookNewContactIsFilledFromTheVCardAndOpenContactShowsIt()
        {
            // Enables COM activation and calls Application.Reset before any Application is created
            // in this test.
            TestSupport.ComActivation.Enable();
            Application.Reset();
            MAPIFolder folder = new Application().GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            // CREATENEWDATA names the target folder as its entry id and store id joined by a pipe.
            var contact = new Contact { CNOCOMPANY = "+49 711 1", CNOMOBILE = "+49 170 2", CNOFAX = "+49 711 3", CREATENEWDATA = folder.EntryID + "|" + folder.StoreID };

            AppLink.Factory().GetActionExecutor("MSOUTLOOK", "NewContact").Execute(ActionString("MSOUTLOOK", "NewContact", contact));

            // A new Application object sees the inspector the executor opened, so the open item is
            // not tied to a single Application instance.
            var item = (ContactItem)new Application().ActiveInspector().CurrentItem;
            Assert.Equal(new[] { "+49 711 1", "+49 170 2", "+49 711 3" }, new[] { item.BusinessTelephoneNumber, item.MobileTelephoneNumber, item.BusinessFaxNumber });
            // Comparing the same reference, not just an equal value, proves that the item was
            // created in the folder named by CREATENEWDATA.
            Assert.Same(folder, item.Parent);

            // OpenContact shows the saved contact by its entry id.
            item.Save();
            // Discards the open inspector, so the inspector asserted below can only come from
            // OpenContact.
            new Application().ActiveInspector().Close(OlInspectorClose.olDiscard);
            // OpenContact receives the saved item's entry id as DBNATIVEID and the folder's store
            // id as DBPARENTID.
            AppLink.Factory().GetActionExecutor("MSOUTLOOK", "OpenContact").Execute(ActionString("MSOUTLOOK", "OpenContact", new Contact { DBAPPLICATION = "MSOUTLOOK", DBNATIVEID = item.EntryID, DBPARENTID = folder.StoreID }));
            Assert.Same(item, new Application().ActiveInspector().CurrentItem);
        }

        [Fact]
        public void NotesStartsWithTheDocumentLinkAndFillsANewContact()
        {
            string notes = AppLink.Recorder("notes");
            // The path value points at the recorder's folder, and the recorder is named notes.
            const string key = @"SOFTWARE\Lotus\Notes";
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(key))
                rk.SetValue("path", Path.GetDirectoryName(notes));
            try
            {
                IDashboardActionExecutor executor = AppLink.Factory().GetActionExecutor("NOTES", "OpenContact");
                // The two DBSERVER values differ only in the part after the pipe.
                foreach (string server in new[] { "srv01|NotesPublic", "srv01|NotesPrivate" })
                    executor.Execute(ActionString("NOTES", "OpenContact", new Contact { DBAPPLICATION = "NOTES", DBNATIVEID = "0A1B", DBSERVER = server, DBAPPVERSION = "8.5", DBDATABASE = "people.nsf" }));

                // NotesPublic gives a URL with the server and the contact's database. NotesPrivate
                // gives one with no server and names.nsf instead of that database.
                Assert.Equal(new[] { "Notes://srv01/people.nsf/0/0A1B", "Notes:///names.nsf/0/0A1B" }, AppLink.Recorded(notes, 2));

                TestSupport.ComActivation.Enable();
                // Clears the current workspace, so the document read later is the one this
                // NewContact opened.
                Notes.NotesUIWorkspace.Current = null;
                // CREATENEWDATA is the database, server, a third field and the form name,
                // pipe-separated. The URL keeps only srv01 from LN:srv01/Org and opens the form
                // with ?OpenForm.
                var contact = new Contact { CNOCOMPANY = "+49 711 1", CNOMOBILE = "+49 170 2", CNOFAX = "+49 711 3", CREATENEWDATA = "people.nsf|LN:srv01/Org|NotesPublic|Person" };
                AppLink.Factory().GetActionExecutor("NOTES", "NewContact").Execute(ActionString("NOTES", "NewContact", contact));
                Assert.Equal("Notes://srv01/people.nsf/Person?OpenForm", AppLink.Recorded(notes, 3)[2]);
                Notes.NotesDocument form = Notes.NotesUIWorkspace.Current.Document;
                // Each phone field is read as the first value of the form item with the matching
                // name.
                Assert.Equal(new[] { "+49 711 1", "+49 170 2", "+49 711 3" }, new[] { "OfficePhoneNumber", "CellPhoneNumber", "OfficeFAXPhoneNumber" }.Select(f => form.GetItemValue(f)[0]));
            }
            finally
            {
                // The false argument stops DeleteSubKeyTree from throwing if the key is already
                // gone.
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }
    }
}
