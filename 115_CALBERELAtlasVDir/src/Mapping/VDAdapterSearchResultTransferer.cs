/*
 * Turns the first adapter source record into an LDAP search result entry and adds extra "virtual"
 * attributes on top of the mapped source values. BeginTransfer runs the base setup, then clears
 * the shared decorator and computes the entry ID. It then builds a document reference and the
 * adapter attributes, including the docref. When both jpegPhoto and hasPhoto are mapped, it also
 * adds a photo flag, the adapter icon and a photo source marker. SourceValues wraps the base
 * source record in that decorator, so later lookups see the added values. During value transfer,
 * phone and fax values are converted to international form in a client process or when the adapter
 * has a dial parameter.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using CALBEREL.Atlas.ExternalProcess;
    using Adapter;
    using LDAP.Rfc2251;
    using Document;
    using Resource;

    public class VDAdapterSearchResultTransferer : VDRfcSearchResultEntryTransferer
    {
        #region Constructors

        /// <summary>
        /// The adapter supplies the DN, name, schema, type and dial parameter used throughout. The
        /// decorator is created once here and then cleared and refilled by each BeginTransfer.
        /// </summary>
        public VDAdapterSearchResultTransferer(IVDTransferStrategyFactory a_tsf, IVDAdapterSupportTransferer a_adapter)
            : base(a_tsf)
        {
            m_adapter = a_adapter;
            m_vdRecordDecorater = new VDRecordDecorater();
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Reads always come from the adapter's DN. A value assigned here is only passed on to the
        /// base and is not what the getter returns.
        /// </summary>
        public override RfcLdapDN BaseDN
        {
            get
            {
                return m_adapter.DN;
            }
            set
            {
                base.BaseDN = value;
            }
        }
        /// <summary>
        /// Read/Get result record.
        /// </summary>
        public RfcSearchResultEntry ResultRec
        {
            get
            {
                // With no results this returns null. Otherwise it returns the first result, or
                // null if that result is not an RfcSearchResultEntry.
                if (Result.Count == 0)
                {
                    return null; // no result
                }
                return Result[0] as RfcSearchResultEntry;
            }
        }

        #endregion


        #region Methods

        // Set additional informations about adapter or contact, like a picture or an document ref value, which should not getting lost by extra info's.
        protected void SetVirtualValues(List<IVDValue> a_virtualValues)
        {
            // The values go into the same decorator that BeginTransfer clears and refills, and
            // they appear through SourceValues.
            m_vdRecordDecorater.AddVirtualValues(a_virtualValues);
        }

        /// <summary>
        /// The order matters. The decorator is cleared before the entry ID is computed, so the
        /// entry ID lookup does not see values from a previous transfer. The entry ID must exist
        /// before the document reference and the distinguishedName value are built, because both
        /// embed it. A false result from the base stops the transfer before the decorator is
        /// touched.
        /// </summary>
        public override bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            // Init the property filter with the vdir from the request so that 
            // all filter checks can be executed. 
            if (!base.BeginTransfer(a_mapping, a_sourceVals, a_param))
            {
                return false;
            }
            // Init new Rfc record.
            m_vdRecordDecorater.Clear();
            // Calculate EntryId
            m_entryId = CalculateEntryID();
            // Add additional attributes with adapter informations.
            AddATDocRefEntries(a_mapping, a_sourceVals, a_param);
            // This must follow AddATDocRefEntries, because the docref attribute is added only when
            // m_atDocRef has been set.
            m_vdRecordDecorater.AddVirtualValues(GetVDirAttributes());
            // If jpegPhoto is not present attach the icon from the adapter.
            if (IsImageMapped(a_mapping))
            {
                // The source hasPhoto is overridden with true when it is missing, or when it is
                // present but does not parse as true. For example, a source value of "False" or
                // "yes" both lead to the added true value.
                if (IsMissingHasPhoto(a_mapping, a_sourceVals))
                {
                    m_vdRecordDecorater.AddVirtualValue(GetValueHasPhoto(a_mapping));
                }
                else
                {
                    if (ExistsHasPhoto(a_mapping, a_sourceVals))
                    {
                        if (IsValueHasPhotoFalse(a_mapping, a_sourceVals))
                        {
                            m_vdRecordDecorater.AddVirtualValue(GetValueHasPhoto(a_mapping));
                        }
                    }
                }
                // With no source photo, the adapter icon is supplied as JPEG bytes and the source
                // is marked "adapter". Otherwise only the marker "contact" is added. Each value is
                // skipped when GetValue returned null, for example when jpegPhotoSource is not
                // mapped.
                if (IsMissingJpgPhoto(a_mapping, a_sourceVals))
                {
                    AddValueIfValid(GetValueJpegPhotoWithAdapterPicture(a_mapping));
                    AddValueIfValid(GetValueJpegSourceIsAdapter(a_mapping));
                }
                else
                {
                    AddValueIfValid(GetValueJpegSourceIsContact(a_mapping));
                }
            }
            return true;
        }

        /// <summary>
        /// GetValue returns null when the key is unmapped, the source ID is missing or an exception
        /// occurred. In those cases nothing is added.
        /// </summary>
        private void AddValueIfValid(IVDValue a_vdValue)
        {
            if (a_vdValue == null)
            {
                return;
            }
            m_vdRecordDecorater.AddVirtualValue(a_vdValue);
        }

        /// <summary>
        /// Both entries must be mapped before any photo handling starts. The jpegPhotoSource entry
        /// is optional and handled by GetValue.
        /// </summary>
        private bool IsImageMapped(VDMapping a_mapping)
        {
            return a_mapping.ContainsMappingEntry("jpegPhoto") && a_mapping.ContainsMappingEntry("hasPhoto");
        }
        
        private bool IsMissingHasPhoto(VDMapping a_mapping, IVDRecord a_record)
        {
            return IsMissing(a_mapping, "hasPhoto", a_record);
        }

        private bool ExistsHasPhoto(VDMapping a_mapping, IVDRecord a_record)
        {
            return !IsMissing(a_mapping, "hasPhoto", a_record);
        }

        /// <summary>
        /// This is only called after IsMissing returned false, so the hasPhoto entry and its first
        /// source exist. The first raw value is converted with ToString and parsed with
        /// bool.TryParse. An unparsable text leaves hasPhoto false, so the method returns true. A
        /// record without the value returns false.
        /// </summary>
        private bool IsValueHasPhotoFalse(VDMapping a_mapping, IVDRecord a_record)
        {
            VDMappingEntry vdHasPhotoEntry;
            a_mapping.TryGetMappingEntry("hasPhoto", out vdHasPhotoEntry);
            IVDValue sourceHasPhoto;
            if (a_record.TryGetValue(vdHasPhotoEntry.Source[0].ID, out sourceHasPhoto))
            {
                object hasPhotoValue = sourceHasPhoto.GetRawValue(0);
                bool hasPhoto = false;
                bool.TryParse(hasPhotoValue.ToString(), out hasPhoto);
                return !hasPhoto;
            }
            return false;
        }

        private bool IsMissingJpgPhoto(VDMapping a_mapping, IVDRecord a_record)
        {
            return IsMissing(a_mapping, "jpegPhoto", a_record);
        }

        /// <summary>
        /// A value counts as missing in four cases: the mapping entry has no sources, its first
        /// source is null, the record has no value under that source ID, or the first raw value is
        /// null or DBNull. For example, a database NULL in the photo column counts as missing.
        /// </summary>
        private bool IsMissing(VDMapping a_mapping, object a_key, IVDRecord a_record)
        {
            VDMappingEntry mappingEntry;
            a_mapping.TryGetMappingEntry(a_key, out mappingEntry);
            if (!mappingEntry.Source.Any())
            {
                return true;
            }
            if (mappingEntry.Source[0] == null)
            {
                return true;
            }
            IVDValue valueById;
            a_record.TryGetValue(mappingEntry.Source[0].ID, out valueById);
            if (valueById == null)
            {
                return true;
            }
            object idValue = valueById.GetRawValue(0);
            return idValue == null || DBNull.Value == idValue;
        }

        private IVDValue GetValueHasPhoto(VDMapping a_mapping)
        {
            return GetValue<bool>(a_mapping, "hasPhoto", () => true);
        }
        private IVDValue GetValueJpegPhotoWithAdapterPicture(VDMapping a_mapping)
        {
            return GetValue<byte[]>(a_mapping, "jpegPhoto", GetAdapterPicture);
        }

        private IVDValue GetValueJpegSourceIsAdapter(VDMapping a_mapping)
        {
            return GetValue<string>(a_mapping, "jpegPhotoSource", () => @"adapter");
        }

        private IVDValue GetValueJpegSourceIsContact(VDMapping a_mapping)
        {
            return GetValue<string>(a_mapping, "jpegPhotoSource", () => @"contact");
        }

        /// <summary>
        /// This builds a single-valued VDValue whose column ID and name are the mapping entry's
        /// first source ID. The decorated source record therefore offers it exactly where the
        /// mapping reads from. The factory is called only after all checks pass. Any exception,
        /// including one thrown by the factory, yields null.
        /// </summary>
        private IVDValue GetValue<T>(VDMapping a_mapping, object a_key, Func<T> a_getValue)
        {
            try
            {
                VDMappingEntry vdMappingEntry;
                if (!a_mapping.TryGetMappingEntry(a_key, out vdMappingEntry))
                {
                    return null; // attribute not exists in mapping - nothing to do.
                }
                if (vdMappingEntry == null ||
                    vdMappingEntry.Source == null ||
                    vdMappingEntry.Source.Length == 0 ||
                    vdMappingEntry.Source[0].ID == null)
                {
                    return null;
                }
                return new VDValue(new VDColumn(vdMappingEntry.Source[0].ID.ToString(), vdMappingEntry.Source[0].ID), new object[] { a_getValue() });
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Each adapter type code selects an icon resource, and several codes share one icon. Any
        /// code not listed falls back to the icon used for "AD".
        /// </summary>
        private byte[] GetAdapterPicture()
        {
            Bitmap adapterPicture;
            string adapterType = m_adapter.GetAdapterType();
            switch (adapterType)
            {
                case "AD":
                    adapterPicture = VDirEngineCommon.adapter_ad_32;
                    break;
                case "ADSIMUL":
                    adapterPicture = VDirEngineCommon.adapter_simul_32;
                    break;
                case "CLTMAPI":
                    adapterPicture = VDirEngineCommon.adapter_outllook_32;
                    break;
                case "CSV":
                    adapterPicture = VDirEngineCommon.adapter_csv_32;
                    break;
                case "DATEV":
                    adapterPicture = VDirEngineCommon.adapter_datev_32;
                    break;
                case "ETV":
                    adapterPicture = VDirEngineCommon.adapter_etv_32;
                    break;
                case "GOOGLE_PRIVATE":
                    adapterPicture = VDirEngineCommon.adapter_google_32;
                    break;
                case "LDAP":
                    adapterPicture = VDirEngineCommon.adapter_ldap_32;
                    break;
                case "MAPICF":
                case "MAPIPF":
                    adapterPicture = VDirEngineCommon.adapter_outllook_32;
                    break;
                case "MSCRM":
                case "DYNAMICS365SALES":
                    adapterPicture = VDirEngineCommon.adapter_mscrm_32;
                    break;
                case "NAVISION":
                    adapterPicture = VDirEngineCommon.adapter_msnav_32;
                    break;
                case "NOTES_PRIVATE":
                case "NOTES_PUBLIC":
                    adapterPicture = VDirEngineCommon.adapter_notes_32;
                    break;
                case "ODBC":
                    adapterPicture = VDirEngineCommon.adapter_odbc_32;
                    break;
                case "OFFICE_365_PRIVATE":
                    adapterPicture = VDirEngineCommon.adapter_office365_32;
                    break;
                case "OFFICE_365_SHARED_CONTACTS":
                    adapterPicture = VDirEngineCommon.adapter_office365_32;
                    break;
                case "M365_CONTACTS":
                    adapterPicture = VDirEngineCommon.adapter_office365_32;
                    break;
                case "M365_ALL_USERS":
                    adapterPicture = VDirEngineCommon.adapter_office365_32;
                    break;
                case "SALESFORCE":
                    adapterPicture = VDirEngineCommon.adapter_salesforce_32;
                    break;
                case "SAMPLEDATA":
                    adapterPicture = VDirEngineCommon.adapter_test_32;
                    break;
                case "TVG":
                    adapterPicture = VDirEngineCommon.adapter_tvg_32;
                    break;
                case "XPSUSER":
                    adapterPicture = VDirEngineCommon.adapter_user_32;
                    break;
                default:
                    adapterPicture = VDirEngineCommon.adapter_ad_32;
                    break;
            }
            // The bitmap is re-encoded as JPEG into memory. ToArray copies the bytes out before
            // the stream is disposed.
            using (MemoryStream ms = new MemoryStream())
            {
                adapterPicture.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// BeginTransfer and SetVirtualValues fill this decorator, and SourceValues wraps it around
        /// the base record.
        /// </summary>
        private readonly VDRecordDecorater m_vdRecordDecorater;

        /// <summary>
        /// Each read points the decorator at the base's current source record, so the added values
        /// accompany whatever record the base holds at that moment.
        /// </summary>
        public override IVDRecord SourceValues
        {
            get
            {
                m_vdRecordDecorater.Decorated = base.SourceValues;
                return m_vdRecordDecorater;
            }
        }

        /// <summary>
        /// A false result from the base is passed on unchanged. Only record number 0 passes the
        /// check below.
        /// </summary>
        public override bool BeginRecord(IVDRecord a_record, int a_recordNo)
        {
            // No comparison if generated values should be added 
            // or header information is requested by a Novell request.
            if (!base.BeginRecord(a_record, a_recordNo))
            {
                return false;
            }
            // If source document contains more than one record, the following records are skipped.
            // This is because there is only one contact object here.
            if (a_recordNo != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the "entryID" mapping entry for record 0 through this class's TransferSourceValues
        /// into a fresh value and keeps only its first string. A failure is logged at debug level
        /// and rethrown as a VDException carrying the original message. BeginTransfer then ends
        /// with an exception instead of returning false.
        /// </summary>
        protected virtual string CalculateEntryID()
        {
            try
            {
                VDValue destVal = new VDValue();
                VDMappingEntry vdMappingEntry;
                Mapping.TryGetMappingEntry("entryID", out vdMappingEntry);
                bool moreValuesAvailable = false;
                // The "more values" flag is ignored because only the first value forms the entry
                // ID.
                TransferSourceValues(vdMappingEntry, 0, true, destVal, ref moreValuesAvailable, null);
                return destVal.GetStringValue(0);
            }
            catch (Exception ex)
            {
                Log.Common.LOG_DEBUG("VDAdapterSearchResultTransferer.CalculateEntryID", ex);
                throw new VDException(ResXEngine.Ids_VDAdapterSearchResultTransfererExceptionInEntryIDObj(ex.Message), ex);
            }
        }

        /// <summary>
        /// A new reference is built on every transfer. Its first entry is a "VDir"/"VIEW" entry
        /// pointing at the distinguished name built from m_entryId. Entries from the subclass hook
        /// follow. Null entries are skipped, and the Source of each added entry is overwritten with
        /// the adapter name.
        /// </summary>
        protected void AddATDocRefEntries(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            m_atDocRef = new ATDocumentRef(GetDescription4ATDocRef(a_mapping, a_sourceVals, a_param));
            m_atDocRef.AddRefEntry(new ATDocumentRefEntry(@"VDir", GetDistinguishedName(), m_adapter.Name, @"VIEW"));
            List<ATDocumentRefEntry> atDocRefEntries = GetATDocRefEntries(a_mapping, a_sourceVals, a_param);
            if (atDocRefEntries == null || atDocRefEntries.Count == 0)
            {
                return;
            }
            atDocRefEntries.ForEach(delegate(ATDocumentRefEntry atDocRef)
            {
                if (atDocRef != null)
                {
                    atDocRef.Source = m_adapter.Name;
                    m_atDocRef.AddRefEntry(atDocRef);
                }
            });
        }

        /// <summary>
        /// The description prefers the person's name: if either givenName or sn is found, both are
        /// formatted, with an empty string for the missing one. For example, givenName "Ann" with
        /// no sn on adapter "Main" gives "Ann  (Main)", with two spaces. Company is used only when
        /// neither name part is found. Otherwise the result is empty.
        /// </summary>
        private string GetDescription4ATDocRef(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            string givenName = string.Empty;
            string sn = string.Empty;
            bool okGivenName = TryGetValue(a_mapping, a_sourceVals, a_param, @"givenName", out givenName);
            bool okSn = TryGetValue(a_mapping, a_sourceVals, a_param, @"sn", out sn);
            if (okGivenName || okSn)
            {
                return string.Format(@"{0} {1} ({2})", givenName, sn, m_adapter.Name);
            }
            string company = string.Empty;
            if (TryGetValue(a_mapping, a_sourceVals, a_param, @"company", out company))
            {
                return string.Format(@"{0} ({1})", company, m_adapter.Name);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false in several cases: an empty attribute name, an unmapped or null entry, no
        /// sources, no record value under the first source ID, a value with zero entries, or any
        /// exception. On false, a_val stays string.Empty. On success it holds the first value as a
        /// string.
        /// </summary>
        private bool TryGetValue(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param, string a_vdirSchemaAttr, out string a_val)
        {
            a_val = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(a_vdirSchemaAttr))
                {
                    return false;
                }
                VDMappingEntry vdMappingEntry;
                if (!a_mapping.TryGetMappingEntry(a_vdirSchemaAttr, out vdMappingEntry))
                {
                    return false; // attribute not exists in mapping - nothing to do.
                }
                if (vdMappingEntry == null)
                {
                    return false;
                }
                if (vdMappingEntry.Source.Count() == 0)
                {
                    return false;
                }
                // Read the source attribute value for the destination sid from adapter record.
                IVDValue sourceVal = new VDValue();
                if (!a_sourceVals.TryGetValue(vdMappingEntry.Source[0].ID, out sourceVal))
                {
                    return false;
                }
                if (sourceVal.ValueCount == 0)
                {
                    return false;
                }
                a_val = sourceVal.GetStringValue(0);
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Derived classes may add document reference entries here. A null or empty list adds none.
        /// </summary>
        protected virtual List<ATDocumentRefEntry> GetATDocRefEntries(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
        {
            return null;
        }

        /// <summary>
        /// The adapter-derived attributes, including distinguishedName, are added only when an
        /// adapter is set. objectClass "person" is always added, and docref is added as XML only
        /// after AddATDocRefEntries has run.
        /// </summary>
        private List<IVDValue> GetVDirAttributes()
        {
            List<IVDValue> values = new List<IVDValue>();
            if (m_adapter != null)
            {
                values.Add(new VDValue(@"vdir", m_adapter.VirtualDirectoryName));
                values.Add(new VDValue(@"adapter", m_adapter.Name));
                values.Add(new VDValue(@"adapterClassification", m_adapter.Classification));
                values.Add(new VDValue(@"priority", m_adapter.Priority));
                values.Add(new VDValue(@"iconIndex", m_adapter.TrueIconIndex));
                values.Add(new VDValue(@"distinguishedName", GetDistinguishedName()));
                values.Add(new VDValue(@"adapterType", m_adapter.GetAdapterType()));
                values.Add(new VDValue(@"adapterDisplayName", m_adapter.DisplayName));
                values.Add(new VDValue(@"adapterId", m_adapter.Guid));
            }
            values.Add(new VDValue(@"objectClass", @"person"));
            if (m_atDocRef != null)
            {
                values.Add(new VDValue(@"docref", ATDocumentRef.ATDocumentRef2Xml(m_atDocRef)));
            }
            return values;
        }

        #endregion

        /// <summary>
        /// The result has an RDN entryID whose value is the current m_entryId, placed under the
        /// adapter's DN. It is only meaningful after CalculateEntryID has run.
        /// </summary>
        private string GetDistinguishedName()
        {
            RfcLdapDN distinguishedName = new RfcLdapDN(m_adapter.DN, @"entryID", m_entryId, true);
            return distinguishedName.stringValue();
        }

        /// <summary>
        /// A VDGeneralException from the base is logged as a warning and turns into false. Other
        /// exceptions propagate. An empty destination returns the base result untouched. Otherwise
        /// phone and fax values may be rewritten in place before that same result is returned.
        /// </summary>
        protected override bool TransferSourceValues(VDMappingEntry a_mappingEntry,
            int a_recordNo,
            bool a_skipOnMissingSource,
            IVDValue a_destVal,
            ref bool a_moreValuesAvailable,
            AddPostRecordProzessing a_addPostRecordProzessing)
        {
            bool ret = false;
            try
            {
                ret = base.TransferSourceValues(a_mappingEntry,
                    a_recordNo,
                    a_skipOnMissingSource,
                    a_destVal,
                    ref a_moreValuesAvailable,
                    a_addPostRecordProzessing);
            }
            catch (VDGeneralException e)
            {
                /* Don't consider missing source attributes as programm errors that may cause stops in the debugger.
                 */
                Log.Common.LOG_WARNING(@"VDAdapterSearchResultTransferer.TransferSourceValues", new ATFormatString(e.Message));
                return false;
            }
            if (a_destVal == null)
            {
                return false;
            }
            if (IsEmpty(a_destVal))
            {
                return ret;
            }
            // The destination attribute may be unresolvable. In that case, or for any type other
            // than phone or fax, the values stay as transferred.
            VDConfigSchemaAttribute destinationAttribute = GetDestinationAttribute(a_mappingEntry);
            if (ExistsDestinationAttribute(destinationAttribute) && IsPhoneOrFaxAttribute(destinationAttribute))
            {
                bool transformPhone = false;
                // A client process always converts the numbers. Otherwise they are converted only
                // when the adapter has a dial parameter.
                if (ATProcessInfo.IsClientProcess)
                {
                    transformPhone = true;
                }
                else if (HasAdapterDialParameter())
                {
                    transformPhone = true;
                }
                if (transformPhone)
                {
                    TransformPhoneOrFaxNumber(a_destVal);
                }
            }
            return ret;
        }

        private bool IsEmpty(IVDValue a_destVal)
        {
            return a_destVal.ValueCount < 1;
        }

        /// <summary>
        /// The destination is used directly when it already is a schema attribute. Otherwise it is
        /// looked up in the adapter schema by its ID string, which can give null.
        /// </summary>
        private VDConfigSchemaAttribute GetDestinationAttribute(VDMappingEntry a_mappingEntry)
        {
            return a_mappingEntry.Destination as VDConfigSchemaAttribute
               ?? m_adapter.Schema.GetAttribute(a_mappingEntry.Destination.ID.ToString());
        }

        private bool ExistsDestinationAttribute(VDConfigSchemaAttribute a_destinationAttribute)
        {
            return a_destinationAttribute != null;
        }

        /// <summary>
        /// A dial parameter counts as present whenever the adapter's dial parameter GUID is not the
        /// empty GUID.
        /// </summary>
        private bool HasAdapterDialParameter()
        {
            ATGuid adapterDialParameterGuid = m_adapter.DialParamGuid;
            return !m_adapter.DialParamGuid.IsEmptyGuid;
        }

        private bool IsPhoneOrFaxAttribute(VDConfigSchemaAttribute a_destinationAttribute)
        {
            return a_destinationAttribute.AttributeType == AttributeType.Phone
                   || a_destinationAttribute.AttributeType == AttributeType.Fax;
        }

        /// <summary>
        /// Each value is replaced at its own index with the international form computed from the
        /// adapter's dial parameter, so the value count does not change.
        /// </summary>
        private void TransformPhoneOrFaxNumber(IVDValue a_destVal)
        {
            for (int idx = 0; idx < a_destVal.ValueCount; idx++)
            {
                a_destVal.SetValue(idx, VDTelephonyServices.Cno2International(m_adapter.DialParamGuid, a_destVal.GetStringValue(idx)));
            }
        }
        
        /// <summary>
        /// Set at the start of each BeginTransfer and embedded in every distinguished name this
        /// class builds.
        /// </summary>
        protected string m_entryId;
        /// <summary>
        /// Rebuilt by each AddATDocRefEntries call and serialized into the docref attribute.
        /// </summary>
        private ATDocumentRef m_atDocRef;
        protected IVDAdapterSupportTransferer m_adapter;
    }
}
