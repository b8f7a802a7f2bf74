/*
 * Opens a CRM record for the "OpenContact" action of application "MSCRM2011". Execute parses the
 * action string into server, database, entity type, native id, phone number and app version. It
 * wraps that result, together with the "appid" option read from ActionExecutorMscrm.xml, in an
 * MscrmActionString and asks it for the record URL. It then hands that URL to the config file's
 * OpenUrl.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using static CALBEREL.Dashboard.Log;
using CALBEREL.DashboardLibrary;

using System;
using System.Collections.Generic;



namespace CALBEREL.Dashboard.Actions.Mscrm
{
    /// <summary>
    /// Contact
    /// </summary>
	public class ActionExecutorShowContact : IDashboardActionExecutor
	{
        #region fields

        /// <summary>
        /// Config reader created once per executor; it supplies the appid option and the means to
        /// open the built URL.
        /// </summary>
        private readonly OptionalConfigFile m_optionalConfigFile;

        #endregion fields

        #region ctor

        public ActionExecutorShowContact()
		{
            m_optionalConfigFile = new OptionalConfigFile("ActionExecutorMscrm.xml");
		}

        #endregion ctor

        #region IDashboardActionExecutor members

        public string ApplicationID
        {
            get { return "MSCRM2011"; }
        }

        public string ActionID
        {
            get { return "OpenContact"; }
        }

        public void Execute(string a_actionString)
        {
            // The data argument is not read by the two-argument overload either, so passing an
            // empty string changes nothing.
            Execute(a_actionString, string.Empty);
        }

        public void Execute(string a_actionString, string a_data)
        {
            // Each entry pairs an attribute with its parse-parameter position in the delimited
            // action string.
            var list = new List<DbAttributeInfo>
            {
                new DbAttributeInfo(DbAttribute.DbServer, (int) DbParseParam.Server),
                new DbAttributeInfo(DbAttribute.DbDatabase, (int) DbParseParam.DataBase),
                new DbAttributeInfo(DbAttribute.DbEntityType, (int) DbParseParam.EntityType),
                new DbAttributeInfo(DbAttribute.DbNativeId, (int) DbParseParam.NativeId),
                new DbAttributeInfo(DbAttribute.PhoneNumber, (int) DbParseParam.PhoneNumber),
                new DbAttributeInfo(DbAttribute.DbAppVersion, (int) DbParseParam.AppVersion)
            };

            ATOperationResult<ActionString> parseResult = ActionString.Parse(a_actionString, list, Delimiter.Default, ApplicationID);

            // A malformed action string is a caller error: it is logged and rethrown as
            // ArgumentException, whereas later failures are only logged.
            if (parseResult.Failed)
            {
                Log.Common.ERROR(parseResult.GetConcatenatedMessages());
                throw new ArgumentException(parseResult.GetConcatenatedMessages());
            }

            string appId;
            m_optionalConfigFile.TryGetOption("appid", out appId);

            var actionString = new MscrmActionString(parseResult.Data, appId);

            try
            {
                // GetUrl can also throw, for an unsupported version or entity, which the catch
                // below logs instead of propagating.
                var urlResult = actionString.GetUrl();
                if (urlResult.Failed)
                {
                    // An unresolvable URL is logged at information level and nothing is opened.
                    Log.Common.INFO(urlResult.GetConcatenatedMessages, ATLogLevel.Information);
                    return;
                }

                Log.Common.INFO("Mscrm ActionExecutor open url: {0}", new List<object> {urlResult.Data}, ATLogLevel.Information);
                m_optionalConfigFile.OpenUrl(urlResult.Data);
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            // Timed execution with a result is not offered by this executor.
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }

        #endregion IDashboardActionExecutor members
    }
}
