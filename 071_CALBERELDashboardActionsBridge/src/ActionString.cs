/*
 * Splits a text of the form "id;data" into an integer action id and a non-blank data string. Parse
 * reports the outcome as an operation result that either holds the new ActionString or a failure
 * message, and it never throws. Each helper re-splits the whole input on the semicolon.
 */
using System;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.DashboardLibrary;


namespace CALBEREL.Dashboard.Actions.Bridge
{
    class ActionString
    {        
        public int ActionId { get; private set; }
        public string Data { get; private set; }

        public ActionString(int actionId, string data)
        {
            this.ActionId = actionId;
            this.Data = data;
        }


        private const string Seperator = ";";        

        /// <summary>
        /// Checks run in a fixed order: empty input, missing separator, action id, then data. The
        /// first check that fails decides the message. Any exception is turned into a failed result
        /// holding its text.
        /// </summary>
        public static ATOperationResult<ActionString> Parse(string actionString)
        {
            try
            {
                if(string.IsNullOrEmpty(actionString))
                    return ATOperationResult<ActionString>.CreateFailed("Argument 'actionString' is null or empty");
                
                if (IsSeperatorMissing(actionString))
                    return ATOperationResult<ActionString>.CreateFailed(string.Format("Argument 'actionString' invalid. Seperator '{0}' expected", Seperator));

                int actionId;
                if(!TryParseActionId(actionString, out actionId))
                    return ATOperationResult<ActionString>.CreateFailed(string.Format("Failed to parse first parameter ActionId. ActionString: {0}", actionString));

                string actionData;
                if(!TryParseData(actionString, out actionData))
                    return ATOperationResult<ActionString>.CreateFailed(string.Format("Failed to parse second parameter ActionData. ActionString: {0}", actionString));

                return ATOperationResult<ActionString>.CreateSucceeded(new ActionString(actionId, actionData));
            }
            catch(Exception ex)
            {                
                return ATOperationResult<ActionString>.CreateFailed(ex.ToString());
            }
        }

        private static bool IsSeperatorMissing(string actionString)
        {
            return(actionString.Contains(Seperator) == false);
        }

        private static bool TryParseActionId(string actionString, out int actionId)
        {
            // Only the text before the first semicolon is parsed, so "12;open" gives 12 and
            // "x;open" fails.
            string[] parameter = actionString.Split(Seperator.ToCharArray());
            return Int32.TryParse(parameter[0], out actionId);
        }

        private static bool TryParseData(string actionString, out string data)
        {
            string[] parameter = actionString.Split(Seperator.ToCharArray());                      
            
            // Index 1 always exists because Parse confirms the separator first. Only the text
            // between the first and second semicolons is kept, so "5;a;b" yields "a".
            data = parameter[1];
            
            // Empty or blank data, such as "3;" or "3; ", counts as a parse failure.
            return (string.IsNullOrEmpty(data) == false && string.IsNullOrWhiteSpace(data) == false);
        }
    }
}
