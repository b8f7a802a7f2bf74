namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
    using Novell.Directory.Ldap;
    using Novell.Directory.Ldap.Utilclass;

    /// <summary>
    /// Collect/create/cache data that will be used for adapter operations.
    /// </summary>
    internal class ICLTMAPIArguments
    {
        // default property tag of the entry restriction
        private const uint DefaultEntryTag = 0x3FDA001E;

        /// <summary>
        /// The caller must set this before Create runs; getAllCols, getCols and parseDN use it
        /// without a null check.
        /// </summary>
        protected MAPIFieldMapping m_mapping = null;
        protected Dictionary<uint, string> m_ColMap = null;

        /// <summary>owned by Client adapter : need to set before Create</summary>
        public MAPIFieldMapping Mapping
        {
            get
            {
                return this.m_mapping;
            }
            set
            {
                this.m_mapping = value;
            }
        }

        /// <summary>
        /// may be null
        /// </summary>
        public Dictionary<uint, string> ColMap
        {
            get { return this.m_ColMap; }
        }

        /// <summary>return if a dn represents an exact entry</summary>
        public bool IsEntrySearch()
        {
            return this.m_isEntrySearch;
        }

        /// <summary>return optional entry for which the search should be restricted</summary>
        /// <returns> internal entry id / null</returns>
        public string GetEntryId()
        {
            return this.m_valEntry;
        }

        /// <summary>return the columns for which data should be reetreived (if available)</summary>
        public List<int> GetColList()
        {
            // Null stands both for no column map and for an empty one, so callers cannot tell the
            // two apart.
            if (null == this.m_ColMap)
            {
                return null;
            }

            if (this.m_ColMap.Count < 1)
            {
                return null;
            }

            List<int> rc = new List<int>();
            foreach (KeyValuePair<uint, string> myPair in this.m_ColMap)
            {
                // Property tags are cast to int. Tags with the high bit set, such as 0x8000xxxx,
                // become negative.
                int a_col = (int)myPair.Key;

                rc.Add(a_col);
            }

            return rc;
        }


        #region internal code

        /// <summary>
        /// add IPM.DistList filter restriction columns as value of PR_OBJECT_TYPE
        /// </summary>
        protected virtual void AddFilterCols(Dictionary<uint, string> tags)
        {}


        #endregion


        // collect and cache data that will be required in order to interact with MAPI
        //
        // see Microsoft MAPI documentation for the details
        //
        protected int Create(IMAPIQuery Qry)
        {
            int rc = 0;

            // -1 means no query; 0 with no request leaves m_ColMap as it was.
            if (null == Qry)
            {
                return -1;
            }

            if (null == Qry.Request)
            {
                return 0;
            }

            CreateColumnList(Qry.Request.attributesArray);

            return rc;
        }


        // init search colomun names
        protected int CreateColumnList(string[] Attributes)
        {
            int rc = 0;

            // null, an empty list and "*" all request every mapped column; "1.1" requests the
            // entry id alone, as in LDAP.
            if (null == Attributes)
            {	// just query all
                this.getAllCols();
                return 0;
            }

            if (   0 == Attributes.Length
                || (1 == Attributes.Length && "*" == Attributes[0]))
            {
                this.getAllCols();
                return 0;
            }

            if (1 == Attributes.Length && "1.1" == Attributes[0])
            {
                this.getMinCols();
                return 0;
            }

            // query specific columns
            this.getCols(Attributes);

            return rc;
        }



        // extract the object identifiers from the DN contained in the client request
        //
        // ambiguity resolution :
        //		1) search object is an adress book
        //		2) the search will be performed on the adress book itself
        //
        protected bool ParseRequest(IMAPIQuery a_query)
        {
            bool rc = false;

            this.clearRequestData();

            try
            {
                rc = this.parseDN(a_query);
            }
            catch (Exception x)
            {
                this.logex("ICLTMAPIArguments.ParseRequest", x);
                rc = false;
            }

            return rc;
        }

        private void addFilterCols()
        {
            if (null == this.m_ColMap)
            {
                return;
            }

            try
            {
                this.AddFilterCols(this.m_ColMap);
            }
            catch (Exception)
            {}
        }

        private int getAllCols()
        {
            initMap();
            initCols();
            m_mapping.ToMap(m_ColMap);

            // The mapping is expected to always contain the entry id and object type columns; this
            // is checked only in debug builds.
            Debug.Assert(m_ColMap.ContainsKey(MapiTags.ENTRYID)
                        && m_ColMap.ContainsKey(MapiTags.OBJECT_TYPE));


            this.addFilterCols();
            return 0;
        }

        private int getMinCols()
        {
            initCols();
            initMap();

            // initMap has just cleared the map, so adding the entry id cannot throw on a duplicate
            // key.
            Debug.Assert(false == m_ColMap.ContainsKey(MapiTags.ENTRYID));

            m_ColMap.Add(MapiTags.ENTRYID, "entryID"); // PR_ENTRYID
            return 0;
        }

        private int getCols(string[] Attributes)
        {
            initCols();
            initMap();

            // Starts from the entry id tag, and GetColumnName's ref argument carries the tag from
            // one attribute to the next.
            uint colNumber = MapiTags.ENTRYID;
            foreach (string sAttribute in Attributes)
            {
                if (null == sAttribute)
                {
                    continue;
                }

                try
                {
                    if (m_mapping.GetColumnName(sAttribute, ref colNumber))
                    {
                        // The first attribute that maps to a tag wins, and later attributes with
                        // the same tag are dropped.
                        if (!m_ColMap.ContainsKey(colNumber))
                        {
                            // An attribute that has no mapping is skipped without an error.
                            m_ColMap.Add(colNumber, sAttribute);
                        }
                    }
                }
                catch
                {}
            }

            // always include entry id
            if (false == m_ColMap.ContainsKey(MapiTags.ENTRYID))
            {
                m_ColMap.Add(MapiTags.ENTRYID, "entryID"); // PR_ENTRYID
            }

            // always include object type
            if (false == m_ColMap.ContainsKey(MapiTags.OBJECT_TYPE))
            {
                m_ColMap.Add(MapiTags.OBJECT_TYPE, "objectType"); // PR_OBJECT_TYPE
            }

            this.addFilterCols();

            return 0;
        }

        private void initMap()
        {
            if (null == this.m_ColMap)
            {
                this.m_ColMap = new Dictionary<uint, string>();
            }
            else
            {
                this.m_ColMap.Clear();
            }
        }

        private void initCols()
        {
        }

        //
        //  extract required data (entry id) from the DN of a rfc4517 query
        //
        // ambiguity resolution :
        //		1) search object is an address book
        //		2) the search will be performed on the address book itself
        //
        private bool parseDN(IMAPIQuery qry)
        {
            RfcLdapDN adapterBaseDN = qry.AdapterBaseDN;
            RfcSearchRequest searchRequest = qry.Request;

            if (null == searchRequest.baseObject)
            {
                this.logw("ICLTMAPIArguments.parseDN", "request with invalid dn received (baseObject == null)");
                return false;
            }

            // The RDNs below the adapter base. No RDN means the address book itself is searched,
            // and one RDN names a single entry.
            List<RDN> rdns = searchRequest.baseObject.GetRelativeRDNList(adapterBaseDN);
            if (null == rdns)
            {
                this.logw("ICLTMAPIArguments.parseDN", "request with invalid dn received (rdns == null)");
                return false;
            }

            // do not
            //   1) scan several address books
            //   2) hierarchical searches within address book entries
            if (rdns.Count > 1 || (1 == rdns.Count && Novell.Directory.Ldap.LdapConnection.SCOPE_ONE == searchRequest.scope))
            {
                return false;
            }

            if (1 == rdns.Count)
            {
                string sAttributeType = rdns[0].Type;
                string sValue = rdns[0].Value;
                uint aTag = MapiTags.ENTRYID;

                // The RDN attribute must map to a MAPI column, otherwise the request is rejected,
                // for example "uid=x" with no uid column.
                if (!this.m_mapping.GetColumnName(sAttributeType, ref aTag))
                {
                    return false;
                }

                this.m_isEntrySearch = true;
                this.m_tagEntry = aTag;
                this.m_valEntry = sValue;
            }

            return true;
        }

        private void clearRequestData()
        {
            this.m_isEntrySearch = false;
            // Each parse starts from the default entry tag and no entry, so a failed parse never
            // keeps the entry of the previous request.
            this.m_tagEntry = DefaultEntryTag;
            this.m_valEntry = null;
        }

        #region data that is populated from request DN


        uint m_tagEntry = DefaultEntryTag;
        bool m_isEntrySearch = false;
        string m_valEntry = null;

        #endregion

        /// <summary>log debug message</summary>
        protected void logd(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_DEBUG(func, ResX.Log_GenericDebugObj(a_msg));
        }

        /// <summary>log info message</summary>
        protected void logi(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_INFO(func, ResX.Log_GenericInfoObj(a_msg));
        }

        /// <summary>log warning message</summary>
        protected void logw(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_WARNING(func,ResX.Log_GenericWarningObj(a_msg));
        }

        /// <summary>log error message</summary>
        protected void loge(string a_func, string a_msg)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            this.getLogCategory().LOG_ERROR(func, ResX.Log_GenericErrorObj(a_msg));
        }

        /// <summary>log exception message</summary>
        protected void logex(string a_func, Exception x)
        {
            string func = string.Format("{0}.{1}", this.getLogClass(), a_func);
            string msg = string.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new StackTrace());
            this.getLogCategory().LOG_ERROR(func, ResX.Log_GenericExceptionObj(msg));
        }

        protected virtual string getLogClass()
        {
            return "CLTMAPI";
        }

        protected virtual IATLoggingEx getLogCategory()
        {
            return Log.CLTMAPI;
        }
    }
}
