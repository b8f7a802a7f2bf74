using CALBEREL.Atlas.Log;
using CALBEREL.Dashboard;
using CALBEREL.Dashboard.Actions.SalesForce;
using CALBEREL.DashboardLibrary;
using System;
using System.Collections.Generic;

namespace CALBEREL.Dashboard.Actions.SalesForce
{
    /// <summary>
    /// This IDashboardActionExecutor implementation can open contact data in salesforce.
    /// </summary>
    public class ActionExecutorShowContact : IDashboardActionExecutor
    {
        private readonly OptionalConfigFile m_optionalConfigFile;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionExecutorShowContact()
        {
            // The config file is read per instance and used for opening urls; the file name is
            // shared with the other Salesforce executors.
            m_optionalConfigFile = new OptionalConfigFile("ActionExecutorSalesforce.xml");
        }

        /// <summary>
        /// Gets the application ID of this IDashboardActionExecutor implementation.
        /// </summary>
        public string ApplicationID
        {
            // Together with ActionID this pair identifies the executor; ApplicationID is also
            // passed to the parser.
            get { return "SALESFORCE"; }
        }

        /// <summary>
        /// Gets the action ID of this IDashboardActionExecutor.
        /// </summary>
        public string ActionID
        {
            get { return "OpenContact"; }
        }

        /// <summary>
        /// Executes the IDashboardActionExecutor implementation
        /// </summary>
        /// <param name="actionString">
        /// action string which is sent from Dashboard
        /// </param>
        public void Execute(string actionString)
        {
            // The parameterless overload forwards an empty data string, which this executor does
            // not use.
            Execute(actionString, string.Empty);
        }

        /// <summary>
        /// Executes the IDashboardActionExecutor implementation
        /// </summary>
        /// <param name="actionString">
        /// action string which is sent from Dashboard
        /// </param>
        /// <param name="data">
        /// String with unicode-encoded parameters for actionString - e.g. hints from loaded dashlets
        /// </param>
        public void Execute(string actionString, string data)
        {
            // Both attributes are required; the action string is split on "_", with the server at
            // position 1 and the record id at position 2.
            var parseResult = ActionString.Parse(actionString, new List<DbAttributeInfo>()
             {
                 new DbAttributeInfo(DbAttribute.DbServer, 1, true),
                 new DbAttributeInfo(DbAttribute.DbNativeId, 2, true)
             }, "_", ApplicationID);
            // Unparseable input is both logged and thrown, so the dashboard sees the rejection,
            // unlike failures while opening.
            if (parseResult.Failed)
            {
                Log.Common.ERROR(parseResult.GetConcatenatedMessages());
                throw new ArgumentException(parseResult.GetConcatenatedMessages());
            }

            try
            {
                string url = GetUrl(parseResult.Data);
                Log.Common.INFO("SalesForce ActionExecutorShowContact - Url: {0}", new List<object>() { url });
                m_optionalConfigFile.OpenUrl(url);
            }
            catch (Exception exc)
            {
                Log.Common.ERROR(exc);
            }
        }

        /// <summary>
        /// Gets the complete url for SalesForce.
        /// </summary>
        private string GetUrl(ActionString parser)
        {
            return "https://" + parser.DbServer + "/" + parser.DbNativeId;
        }

        /// <summary>
        /// This feature is not supported by this IDashboardActionExecutor implementation.
        /// </summary>
        /// <param name="actionString">
        /// action string which is sent from Dashboard
        /// </param>
        /// <param name="data">
        /// String with unicode-encoded parameters for actionString - e.g. hints from loaded dashlets
        /// </param>
        /// <param name="timeoutInMilliseconds">
        /// Num of ms that a possible web connection should be open when querying additional
        /// information to complete this actionString
        /// </param>
        /// <returns>
        /// Does not return; always throws.
        /// </returns>
        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }


    }
}
