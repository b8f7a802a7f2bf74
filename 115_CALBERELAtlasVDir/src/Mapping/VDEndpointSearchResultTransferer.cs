/*
 * Converts the records a search over an endpoint produces into RfcSearchResultEntry results.
 * BeginTransfer takes the DN of the incoming search result entry. Each added record is wrapped in
 * a search result entry under the DN most recently set by BeginTransfer or FinishRecord. Phone and
 * fax values are reformatted with the endpoint's number format and dial parameter. When a source
 * yields several records, later records get "--n--" prefixed to their RDN value, and their DN and
 * RDN attribute are rewritten to match.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    using System;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using Endpoint;
    using LDAP.Rfc2251;

    public class VDEndpointSearchResultTransferer : VDTransferer
    {
        /// <summary>
        /// m_originalDN holds the incoming entry's DN. m_recordDN is the DN that AddRecordToResult
        /// uses. It starts equal to m_originalDN and changes only for split records.
        /// </summary>
        protected VDEndpointBase m_endpoint;
        protected RfcLdapDN m_originalDN;
        protected RfcLdapDN m_recordDN;

        protected List<IVDRecord> m_rfcResults = new List<IVDRecord>();
        
        public VDEndpointSearchResultTransferer(IVDTransferStrategyFactory a_tsf, VDEndpointBase a_endpoint)
            : base(a_tsf)
        {
            m_endpoint = a_endpoint;
            TypesOnly = false;
        }

        public bool TypesOnly { get; set; }

        public override List<IVDRecord> Result
        {
            get { return m_rfcResults; }
        }

        public override bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            m_rfcResults.Clear();

            if (!base.BeginTransfer(a_mapping, a_sourceVals, a_param))
            {
                return false;
            }

            // Both DNs start as the source entry's object name, so a single-record result keeps
            // its original DN.
            RfcSearchResultEntry se = a_sourceVals as RfcSearchResultEntry;
            m_originalDN = se.objectName;
            m_recordDN = m_originalDN;

            return true;
        }

        protected override bool TransferSourceValues(VDMappingEntry a_mappingEntry, int a_recordNo, bool a_skipOnMissingSource,
            IVDValue a_destVal, ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing)
        {
            bool ret = base.TransferSourceValues(a_mappingEntry, a_recordNo, a_skipOnMissingSource, a_destVal, ref a_moreValuesAvailable, a_addPostRecordProzessing);
            if (a_destVal == null)
            {
                return false;
            }
            if (a_destVal.ValueCount < 1)
            {
                return ret;
            }

            // Value transform for phone numbers.
            VDConfigSchemaAttribute destA = a_mappingEntry.Source[0] as VDConfigSchemaAttribute;
            // The attribute type comes from the mapping entry's first source. A source that is not
            // a schema attribute leaves the values unchanged.
            if (destA != null)
            {
                AttributeType at = destA.AttributeType;

                ATGuid adapterDialParameterGuid = m_endpoint.DialParamGuid;
                // Conversion happens only when the endpoint has a non-empty dial parameter GUID,
                // and then only for phone and fax attributes.
                if (!m_endpoint.DialParamGuid.IsEmptyGuid)
                {
                    if (at == AttributeType.Phone || at == AttributeType.Fax)
                    {
                        // Each value is replaced at its own index with the number converted to the
                        // endpoint's PhoneNumberFormat.
                        for (int idx = 0; idx < a_destVal.ValueCount; idx++)
                        {
                            a_destVal.SetValue(idx,
                                VDTelephonyServices.Cno2Any(m_endpoint.PhoneNumberFormat,
                                    m_endpoint.DialParamGuid,
                                    a_destVal.GetStringValue(idx)));
                        }
                    }
                }
            }

            return ret;
        }

        public override bool FinishRecord(IVDRecord a_record, int a_recordNo, bool a_result)
        {
            bool result = base.FinishRecord(a_record, a_recordNo, a_result);

            // This runs for every record after the first, or when the base signals another record.
            // For example, with an RDN value "abc" and record number 2, the value becomes
            // "--2--abc". The new DN is built from the original parent DN, the same RDN type and
            // that value. m_recordDN is updated even when the record failed.
            if (a_recordNo != 0 || NeedOneMoreRecord)
            {
                RfcLdapDN parentDN = new RfcLdapDN(m_originalDN.DN.Parent.ToString());
                Novell.Directory.Ldap.Utilclass.RDN rdn = m_originalDN.GetRelativeRDNList(parentDN)[0];
                string denormalizedEntryid = ModifyEntryID(rdn.Value, a_recordNo);
                m_recordDN = new RfcLdapDN(parentDN, rdn.Type, denormalizedEntryid, false);

                if (!result)
                {
                    // At the moment don't return a denormalized record.
                    // Otherwise must delta synchronisations from PPC be taken into account.
                    Log.Common.LOG_DEBUG("VDEndpointSearchResultTransferer.FinishRecord", "Denormalized entry {0} will not be returned.", m_recordDN.stringValue());
                }
                else
                {
                    IVDValue attr;
                    // Only the first value of the RDN attribute and of distinguishedName is
                    // overwritten, and only if the record contains them. This keeps them in line
                    // with m_recordDN.
                    if (a_record.TryGetValue(rdn.Type, out attr))
                    {
                        attr.SetValue(0, denormalizedEntryid);
                    }
                    if (a_record.TryGetValue(@"distinguishedName", out attr))
                    {
                        attr.SetValue(0, m_recordDN.stringValue());
                    }
                }
            }
            return result;
        }

        public override void AddRecordToResult(IVDRecord a_record)
        {
            // The DN comes from m_recordDN as last set by BeginTransfer or FinishRecord.
            m_rfcResults.Add(new RfcSearchResultEntry(m_recordDN, a_record as RfcPartialAttributeList));
        }

        public override IVDRecord CreateEmptyResultRecord()
        {
            return new RfcPartialAttributeList(Mapping.Count);
        }

        protected override IVDValue CreateEmptyValue(IVDColumn a_column)
        {
            return new RfcPartialAttribute() { Column = a_column };
        }

        /// <summary>
        /// With TypesOnly set, each attribute keeps its name but its values are replaced by one
        /// empty string.
        /// </summary>
        protected override void AddValue(IVDRecord a_record, IVDValue a_value)
        {
            if (TypesOnly)
            {
                a_value.RemoveAllValues();
                a_value.AddValue("");
            }
            a_record.AddValue(a_value);
        }

        /// <summary>
        /// The pattern matches "--", a decimal record number, "--" and the rest of the ID.
        /// Singleline lets the rest contain line breaks.
        /// </summary>
        private static Regex regModifiedEntryID = new Regex(@"^--(?<recordNo>\d+)--(?<entryId>.*)$", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// An ID that already has a prefix is returned as it is, even if its number differs. For
        /// example, "abc" with 3 gives "--3--abc", and "--1--abc" with 3 stays "--1--abc".
        /// </summary>
        public static string ModifyEntryID(string a_entryID, int a_recordNo)
        {
            if (IsModifiedEntryID(a_entryID))
            {
                // Entry already has a record number
                return a_entryID;
            }
            return string.Format("--{0}--{1}", a_recordNo, a_entryID);
        }
        public static bool IsModifiedEntryID(string a_entryID)
        {
            return regModifiedEntryID.IsMatch(a_entryID);
        }
        /// <summary>
        /// For example, "--12--x" yields "x" and 12. A non-matching ID returns false with null and
        /// 0. int.Parse throws an OverflowException for a record number beyond the int range.
        /// </summary>
        public static bool ParseModifiedEntryID(string a_entryID, out string a_orgEntryID, out int a_recordNo)
        {
            a_orgEntryID = null;
            a_recordNo = 0;

            Match m = regModifiedEntryID.Match(a_entryID);
            if (!m.Success)
            {
                return false;
            }
            string sRecordNo = m.Groups["recordNo"].Value;
            a_recordNo = int.Parse(sRecordNo);
            a_orgEntryID = m.Groups["entryId"].Value;

            return true;
        }
    }
}
