namespace CALBEREL.Dashboard.Actions.Notes
{
    using System;
    using System.Linq;
    using System.Threading;
    using CALBEREL.Dashboard;
    using static CALBEREL.Dashboard.Log;
    using CALBEREL.DashboardLibrary;
    using CALBEREL.Atlas;

    public class ActionExecutorNewContact : IDashboardActionExecutor
    {
        /// <summary>
        /// Splits CreateNewData into database, optional server, adapter type and form name.
        /// </summary>
        private const char Seperator = '|';

        public string ApplicationID
        {
            get
            {
                return "NOTES";
            }
        }

        public string ActionID
        {
            get
            {
                return "NewContact";
            }
        }

        /// <summary>
        /// Passes an empty data string to the two-argument overload.
        /// </summary>
        public void Execute(string actionString)
        {
            Execute(actionString, string.Empty);
        }

        public void Execute(string actionString, string data)
        {
            dynamic notesSession = null;
            dynamic notesUi = null;
            dynamic notesObject = null;
            try
            {
                if (string.IsNullOrEmpty(actionString))
                {
                    Common.ERROR("Empty ActionString.");
                    return;
                }

                // An invalid parse is logged and ends the action before Notes is launched.
                VcfServices vcfServices = VcfServices.Parse(actionString);
                if (vcfServices.IsInvalid())
                {
                    Common.ERROR("Notes ActionExecutorNewContact - invalid ActionString: {0}", actionString);
                    return;
                }

                Common.INFO("Passed ActionString: '{0}'", actionString);

                var server = this.GetServer(vcfServices.CreateNewData);
                var dataBase = this.GetDataBase(vcfServices.CreateNewData);
                var formularName = this.GetFormularName(vcfServices.CreateNewData);
                var url = this.GetUrl(server, dataBase, formularName);
                NotesServices.InvokeNotes(NotesServices.GetNotesPath(), url);

                Common.INFO("Create NotesSession");
                notesSession = Activator.CreateInstance(Type.GetTypeFromProgID("Notes.NotesSession"));
                if (notesSession == null)
                {
                    Common.ERROR("Failed to create COM Object for ProgId Notes.NotesSession");
                    return;
                }

                Common.INFO("Create NotesUIWorkspace");
                var notesUiWorkspaceObjectType = Type.GetTypeFromProgID("Notes.NotesUIWorkspace");
                notesUi = Activator.CreateInstance(notesUiWorkspaceObjectType);
                if (notesUi == null)
                {
                    Common.ERROR("Failed to create COM Object for ProgId Notes.NotesUIWorkspace");
                    return;
                }

                Common.INFO("Get CurrentDocument");
                // The form opened by InvokeNotes may not be the current document yet, so the
                // lookup is retried instead of read once.
                if (!this.TryMultipleTimesGetCurrentDocument(() => notesUi.CurrentDocument, out notesObject))
                {
                    Common.ERROR("Not possible to get 'notesUi.CurrentDocument'");
                    return;
                }

                // The three numbers go into the OfficePhoneNumber, OfficeFAXPhoneNumber and
                // CellPhoneNumber fields of the current document.
                Common.INFO("Assign PhoneNumber '{0}'", vcfServices.CnoCompany);
                notesObject.FieldSetText("OfficePhoneNumber", vcfServices.CnoCompany);
                Common.INFO("Assign FaxNumber '{0}'", vcfServices.CnoFax);
                notesObject.FieldSetText("OfficeFAXPhoneNumber", vcfServices.CnoFax);
                Common.INFO("Assign MobileNumber '{0}'", vcfServices.CnoMobile);
                notesObject.FieldSetText("CellPhoneNumber", vcfServices.CnoMobile);
                Common.INFO("SUCCEEDED");
            }
            catch (Exception ex)
            {
                Common.ERROR(ex);
            }
            finally
            {
                // This runs after early returns and exceptions as well. It passes the three
                // references in the reverse order of their creation.
                ComServices.ReleaseComObject(notesObject, notesUi, notesSession);
            }
        }

        /// <summary>
        /// A private adapter always gets an empty server, which makes GetUrl address a local
        /// database. A server is extracted only when CreateNewData has four items.
        /// </summary>
        private string GetServer(string createNewData)
        {
            var server = string.Empty;
            if (this.IsPrivateAdapter(createNewData))
            {
                return server;
            }

            if (this.ContainsServer(createNewData))
            {
                server = this.GetServerForPublicContactAdapter(createNewData);
            }

            return server;
        }

        /// <summary>
        /// The adapter type sits at index 2 when a server item is present, otherwise at index 1.
        /// The comparison ignores case. For "names.nsf|NotesPrivate|Contact" the result is true.
        /// </summary>
        private bool IsPrivateAdapter(string createNewData)
        {
            var itemPosition = this.ContainsServer(createNewData) ? 2 : 1;
            return createNewData.Split(Seperator)[itemPosition].ToLower() == "notesprivate";
        }

        private bool ContainsServer(string createNewData)
        {
            // Exactly three separators means four items, with the "LN:" server item at index 1.
            return createNewData.Count(c => c == Seperator) == 3;
        }

        /// <summary>
        /// Drops the first three characters of item 1 and keeps the text before the first '/'. For
        /// example, "LN:srv01/Org" becomes "srv01".
        /// </summary>
        private string GetServerForPublicContactAdapter(string createNewData)
        {
            const string serverPrefix = "LN:";
            const string serverPath = "/";
            var serverAndPath = createNewData.Split(Seperator)[1].Substring(serverPrefix.Length);
            var posServer = serverAndPath.IndexOf(serverPath);

            return serverAndPath.Substring(0, posServer);
        }

        private string GetDataBase(string createNewData)
        {
            return createNewData.Split(Seperator)[0];
        }

        /// <summary>
        /// The form name is always the last item, whether or not a server item is present.
        /// </summary>
        private string GetFormularName(string createNewData)
        {
            var items = createNewData.Split(Seperator);
            var lastPosition = items.Length - 1;
            return items[lastPosition];
        }

        private string GetUrl(string server, string dataBase, string formularName)
        {
            var url = "Notes://";
            if (string.IsNullOrEmpty(server))
            {
                url += "/";
            }
            else
            {
                url += server;
                url += "/";
            }

            url += dataBase;

            url += "/";

            url += formularName;
            url += "?OpenForm";
            return url;
        }

        /// <summary>
        /// Invokes exec with count running from 0 to 10, so there are at most 11 attempts. A null
        /// result waits 500 ms before the next try. An exception is logged and retried without
        /// waiting. The method returns false once the attempt at count 10 fails.
        /// </summary>
        private bool TryMultipleTimesGetCurrentDocument(Func<dynamic> exec, out dynamic notesObject)
        {
            var count = 0;
            const int maxCount = 10;
            notesObject = null;
            while (true)
            {
                try
                {
                    notesObject = exec.Invoke();
                    if (notesObject != null)
                    {
                        Common.INFO($"Succeeded to get 'notesUi.CurrentDocument'. Test counter: '{count}' Max test count: '{maxCount}'");
                        return true;
                    }

                    Thread.Sleep(500);
                }
                catch (Exception ex)
                {
                    Common.ERROR(ex);
                }

                if (count >= maxCount)
                {
                    return false;
                }
                count++;
                Common.INFO($"Failed to get the 'notesUi.CurrentDocument' object. Retry again. Test counter: '{count}' Max test count: '{maxCount}'");
            }
        }

        /// <summary>
        /// The timed overload is not supported and always throws.
        /// </summary>
        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }
    }
}
