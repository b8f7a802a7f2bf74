/*
 * Parses a dashboard action string, asks BookmarkServices for the record's bookmark, and builds a
 * DynamicsNAV runpage url from the parsed server, instance, company and page number plus that
 * bookmark. The url is handed to an OptionalConfigFile read from ActionExecutorMsnav.xml, which
 * opens it.
 */
namespace CALBEREL.Dashboard.Actions.Msnav
{
    using System;
    using CALBEREL.Atlas;
    using CALBEREL.DashboardLibrary;

    /// <summary>
    /// Opens a contact in the Dynamics NAV client: DynamicsNAV://server/instance/company/runpage
    /// with the page number and the record's bookmark.
    /// </summary>
    public class ActionExecutorShowContact : IDashboardActionExecutor
    {
        private readonly OptionalConfigFile m_optionalConfigFile;

        public ActionExecutorShowContact()
        {
            m_optionalConfigFile = new OptionalConfigFile("ActionExecutorMsnav.xml");
        }

        public string ApplicationID => "MSNAV";

        public string ActionID => "OpenContact";

        public void Execute(string actionString)
        {
            // The one-argument overload passes an empty data string, which the two-argument
            // overload does not use.
            Execute(actionString, string.Empty);
        }

        /// <summary>
        /// A malformed action string is thrown to the caller; a failure to get the bookmark or to
        /// open the url is only logged.
        /// </summary>
        public void Execute(string actionString, string data)
        {
            ATOperationResult<ActionString> parseResult = ActionString.Parse(actionString);
            if (parseResult.Failed)
            {
                Log.Common.ERROR(parseResult.GetConcatenatedMessages());
                // A parse failure is logged and then thrown to the caller, while failures after
                // parsing are only logged.
                throw new ArgumentException(parseResult.GetConcatenatedMessages());
            }

            try
            {
                ATOperationResult<string> bookmark = BookmarkServices.GetBookmark(parseResult.Data);
                // The bookmark's messages are logged even when it failed. A failed bookmark ends
                // the call without opening any url.
                Log.Common.INFO(bookmark.GetConcatenatedMessages());
                if (bookmark.Failed)
                {
                    return;
                }

                // Only the company is escaped, so "My Company" becomes "My%20Company". Server,
                // instance, page number and bookmark go into the url as they are.
                string url = string.Format("DynamicsNAV://{0}/{1}/{2}/runpage?page={3}&bookmark={4}",
                    parseResult.Data.Server, parseResult.Data.Instance, Uri.EscapeDataString(parseResult.Data.Company), parseResult.Data.PageNo, bookmark.Data);
                Log.Common.INFO("Msnav ActionExecutorShowContact - Url: {0}", url);
                m_optionalConfigFile.OpenUrl(url);
            }
            catch (Exception exc)
            {
                Log.Common.ERROR(exc);
            }
        }

        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }
    }
}
