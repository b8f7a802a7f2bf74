using System;
using System.Collections.Generic;
using CALBEREL.Atlas;

namespace CALBEREL.Dashboard.Actions
{
    /// <summary>
    /// An action string split at a delimiter; the attribute list says which part holds which
    /// database attribute. Example: "SALESFORCE_eu1_003A" with "_" gives DbServer "eu1" at
    /// position 1 and DbNativeId "003A" at position 2.
    /// </summary>
    public class ActionString
    {
        public string OrigActionString { get; private set; }
        public string DbServer { get; private set; }
        public string DbNativeId { get; private set; }
        public string DbParentId { get; private set; }
        public string DbDataBase { get; private set; }
        public string DbEntityType { get; private set; }
        public string DbAppVersion { get; private set; }
        public string ContactId { get; private set; }
        public string PhoneNumber { get; private set; }

        private ActionString(string a_actionString)
        {
            OrigActionString = a_actionString;
        }

        /// <summary>
        /// Never throws. With an application id, the first part must equal it. A part beyond the
        /// end of the string stays null; a required one that is missing or empty fails the parse.
        /// </summary>
        public static ATOperationResult<ActionString> Parse(string a_actionString, List<DbAttributeInfo> a_attributes, string a_delimiter, string a_applicationId)
        {
            try
            {
                if (string.IsNullOrEmpty(a_actionString))
                    return ATOperationResult<ActionString>.CreateFailed("Argument 'actionString' is null or empty");

                string[] parts = a_actionString.Split(new[] { a_delimiter }, StringSplitOptions.None);
                if (!string.IsNullOrEmpty(a_applicationId) && parts[0] != a_applicationId)
                    return ATOperationResult<ActionString>.CreateFailed(string.Format("ActionString '{0}' does not start with ApplicationId '{1}'", a_actionString, a_applicationId));

                var result = new ActionString(a_actionString);
                foreach (DbAttributeInfo info in a_attributes)
                {
                    string value = info.Pos < parts.Length ? parts[info.Pos] : null;
                    if (info.IsRequired && string.IsNullOrEmpty(value))
                        return ATOperationResult<ActionString>.CreateFailed(string.Format("Required attribute '{0}' at position {1} is missing in ActionString '{2}'", info.Attribute, info.Pos, a_actionString));
                    result.Set(info.Attribute, value);
                }
                return ATOperationResult<ActionString>.CreateSucceeded(result);
            }
            catch (Exception ex)
            {
                return ATOperationResult<ActionString>.CreateFailed(ex.ToString());
            }
        }

        private void Set(DbAttribute a_attribute, string a_value)
        {
            switch (a_attribute)
            {
                case DbAttribute.DbServer: DbServer = a_value; break;
                case DbAttribute.DbNativeId: DbNativeId = a_value; break;
                case DbAttribute.DbParentId: DbParentId = a_value; break;
                case DbAttribute.DbDatabase: DbDataBase = a_value; break;
                case DbAttribute.DbEntityType: DbEntityType = a_value; break;
                case DbAttribute.DbAppVersion: DbAppVersion = a_value; break;
                case DbAttribute.ContactId: ContactId = a_value; break;
                case DbAttribute.PhoneNumber: PhoneNumber = a_value; break;
            }
        }
    }
}
