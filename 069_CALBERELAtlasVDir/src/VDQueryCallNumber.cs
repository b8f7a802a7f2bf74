/*
 * Holds the parameters of a lookup by phone number and turns them into an ATQuery in GetQuery. The
 * field setters check their arrays, so bad fields make construction throw. Search fields must all
 * be known voice or fax number columns, and return fields, when given, must include entryID.
 * GetQuery maps FindAll and the number's internal flag to search modifiers, builds a phone number
 * filter over the chosen fields and converts the time limit to whole seconds.
 */
using System;

using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.VDir
{
    public class VDQueryCallNumber
    {
        private string[] m_searchFields;
        private string[] m_returnFields;

        public VDQueryCallNumber(ATTCallNumber a_number, bool a_findAll, ATGuid a_userGuid, string[] a_searchFields, string[] a_returnFields = null)
        {
            Number = a_number.Clone(false);
            FindAll = a_findAll;
            UserGuid = a_userGuid;
            SearchFields = a_searchFields;
            ReturnFields = a_returnFields;
            // The default limit is four minutes, which GetQuery turns into 240 seconds. The
            // constructor that takes a time limit overwrites this value after this constructor has
            // run.
            Timelimit = TimeSpan.FromMinutes(4);
        }

        public VDQueryCallNumber(ATTCallNumber a_number, bool a_findAll, ATGuid a_userGuid, TimeSpan a_timelimit, string[] a_searchFields, string[] a_returnFields = null)
            : this(a_number, a_findAll, a_userGuid, a_searchFields, a_returnFields)
        {
            Timelimit = a_timelimit;
        }

        public ATTCallNumber Number { get; private set; }

        public bool FindAll { get; private set; }

        public ATGuid UserGuid { get; private set; }

        public TimeSpan Timelimit { get; private set; }

        /// <summary>
        /// Set the fields to search in
        /// </summary>
        public string[] SearchFields
        {
            get { return m_searchFields; }
            set
            {
                // The array is stored before it is checked, so if the ArgumentException is caught,
                // the rejected array is still held. GetQuery checks it again and ignores it in
                // that case.
                m_searchFields = value;
                if (!VerifyCallNumberQueryFields(m_searchFields))
                {
                    throw new ArgumentException("Invalid field in query", "SearchFields");
                }
            }
        }

        /// <summary>
        /// Set the fields to return
        /// May be null which means all avaliable default fields
        /// </summary>
        public string[] ReturnFields
        {
            get {
                // When no array is stored, every read returns the default columns except photo, so
                // GetQuery and ToString use that list.
                if (m_returnFields == null)
                    return VDConfigSchema.GetAllDefaultColumnsExceptPhoto();
                else
                    return m_returnFields;
            }
            set
            {
                m_returnFields = value;
                if (m_returnFields != null)
                {
                    // Any array without an entryID entry, including an empty array, is rejected.
                    // As with SearchFields, the array is stored before the throw.
                    foreach (string returnField in m_returnFields)
                    {
                        if (returnField == "entryID")
                            return;
                    }
                    throw new ArgumentException("VDConfigSchema.entryID missing", "ReturnFields");
                }
            }
        }

        /// <summary>
        /// Build up a query object from the query parameters
        /// </summary>
        public ATQuery GetQuery()
        {
            ATQuery result = new ATQuery();

            result.SetBaseDN2Root();

            result.Attributes = ReturnFields;

            result.UserGuid = UserGuid;

            var searchModifiersList = new System.Collections.Generic.List<string>();
            // BestPrio1 is added unless FindAll is set, and ignoreFuzzy is added for internal
            // numbers. Example: FindAll false with an internal number gives both modifiers;
            // FindAll true with an external number gives neither.
            if (!FindAll)
            {
                searchModifiersList.Add("BestPrio1");
            }
            if (Number.IsInternal == true)
            {
                searchModifiersList.Add("ignoreFuzzy");
            }

            result.SearchModifiers = searchModifiersList.ToArray();

            string[] searchFields = m_searchFields;
            if (searchFields != null && !VerifyCallNumberQueryFields(m_searchFields))
            {
                searchFields = null;
            }

            // No usable fields means null, an empty array or a single empty string. In that case
            // the filter is one phone number element with a null field name.
            if (searchFields == null || searchFields.Length == 0 ||
                searchFields.Length == 1 && searchFields[0] == string.Empty)
            {
                result.Filter = new ATQueryElementPhoneNumber(null, Number);
            }
            else
            {
                // One element is built per non-empty field. Example: fields A and B give two
                // elements combined with Or, while A alone gives its element directly, with no Or
                // around it.
                ATQueryElementCollection innerElements = new ATQueryElementCollection();

                foreach (string field in searchFields)
                {
                    if (!String.IsNullOrEmpty(field))
                        innerElements.Add(new ATQueryElementPhoneNumber(field, Number));
                }

                if (innerElements.Count > 1)
                {
                    result.Filter = new ATQueryElementOr(innerElements);
                }
                else if (innerElements.Count == 1)
                {
                    result.Filter = innerElements[0];
                }
            }

            // The cast truncates the fraction, so 90.7 seconds becomes 90.
            result.TimeLimit = (int)Timelimit.TotalSeconds;

            return result;
        }

        /// <summary>
        /// Computed once, when the class is first used. Every field check compares against this
        /// list.
        /// </summary>
        private static readonly string[] s_cnoAllQueryFieldsCommon = VDConfigSchema.GetAllDefaultVoiceAndFaxNumberColumns();

        /// <summary>
        /// Verify query fields
        /// </summary>
        /// <returns>true if all query fields are correct</returns>
        private static bool VerifyCallNumberQueryFields(string[] queryFields)
        {
            // Null and an empty array both count as valid. Each field needs an exact,
            // case-sensitive match in the list, so a single unknown field fails the whole array.
            if (queryFields == null) return true;
            foreach (string field in queryFields)
            {
                int i;
                for (i = 0; i < s_cnoAllQueryFieldsCommon.Length; i++)
                {
                    if (s_cnoAllQueryFieldsCommon[i] == field) break;
                }
                if (i == s_cnoAllQueryFieldsCommon.Length)
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            return $"VDQueryCallNumber (Number = {Number}, FindAll = {FindAll}, UserGuid = {UserGuid}, Timeout = {Timelimit}, SearchFields = '{(SearchFields == null ? "null" : String.Join(",", SearchFields))}', ReturnFields = '{(ReturnFields == null ? "null" : String.Join(",", ReturnFields))}')";
        }
    }
}
