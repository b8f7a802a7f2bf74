/*
 * Builds a default field mapping that links directory attribute names to MAPI contact properties.
 * MAPICFInitializer registers each attribute through the inherited add helpers, and
 * MAPICFDefaultMapping hands that initializer to TMAPIMappingCreator as its generic argument. Most
 * attributes map to fixed property tags, the three mail attributes map to named properties in the
 * PSETID_Address set, and the photo attributes use prebuilt columns.
 */
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    public class MAPICFInitializer : MAPIMappingInitializer
    {
        /// <summary>
        /// Fills a_mapping against a_schema; the helpers' success flags are gathered in bSucceeded,
        /// and the method returns 0 in every case.
        /// </summary>
        public override int Initialize(VDConfigSchema a_schema, VDMapping a_mapping)
        {
            bool bSucceeded = true;

            // Single & rather than && evaluates every call, so each entry is attempted even after
            // one reports failure, and the combined flag turns false if any call returns false.
            // Here facsimileTelephoneNumber goes to PR_BUSINESS_FAX_NUMBER and
            // facsimileTelephoneNumber2 to PR_BUSINESS_FAX_NUMBER2, the reverse of
            // MAPIClientAdapterInitializer, and hasPhoto is built from createHasPictureColumn with
            // the IsCacheOnly flag.
            bSucceeded = bSucceeded &
                   addMappingEntry(a_schema, a_mapping, "entryID",  MAPITAGS.PR_ENTRYID, VDMappingEntryFlags.ReadonlySource) &
	               addMappingEntry(a_schema, a_mapping, "company",  MAPITAGS.PR_COMPANY_NAME) & 
	               addMappingEntry(a_schema, a_mapping, "displayName",  MAPITAGS.PR_DISPLAY_NAME) & 
	               addMappingEntry(a_schema, a_mapping, "l",  MAPITAGS.PR_LOCALITY) & 
	               addMappingEntry(a_schema, a_mapping, "co",  MAPITAGS.PR_COUNTRY) & 
	               addMappingEntry(a_schema, a_mapping, "st",  MAPITAGS.PR_STATE_OR_PROVINCE) & 
	               addMappingEntry(a_schema, a_mapping, "streetAddress",  MAPITAGS.PR_STREET_ADDRESS) & 
	               addMappingEntry(a_schema, a_mapping, "facsimileTelephoneNumber",  MAPITAGS.PR_BUSINESS_FAX_NUMBER) &
	               addMappingEntry(a_schema, a_mapping, "facsimileTelephoneNumber2",  MAPITAGS.PR_BUSINESS_FAX_NUMBER2) &
	               addMappingEntry(a_schema, a_mapping, "postalCode",  MAPITAGS.PR_POSTAL_CODE) & 
	               addMappingEntry(a_schema, a_mapping, "givenName",  MAPITAGS.PR_GIVEN_NAME) & 
	               addMappingEntry(a_schema, a_mapping, "sn",  MAPITAGS.PR_SURNAME) & 
	               addMappingEntry(a_schema, a_mapping, "title",  MAPITAGS.PR_TITLE) & 

                   addMappingEntry(a_schema, a_mapping, "telephoneNumber",  MAPITAGS.PR_BUSINESS_TELEPHONE_NUMBER) & 
                   addMappingEntry(a_schema, a_mapping, "telephoneNumber3",  MAPITAGS.PR_BUSINESS2_TELEPHONE_NUMBER) & 
                   addMappingEntry(a_schema, a_mapping, "mobile",  MAPITAGS.PR_CELLULAR_TELEPHONE_NUMBER) & 
	               addMappingEntry(a_schema, a_mapping, "telephoneNumber2",  MAPITAGS.PR_OTHER_TELEPHONE_NUMBER) & 
	               addMappingEntry(a_schema, a_mapping, "homePhone",  MAPITAGS.PR_HOME_TELEPHONE_NUMBER) & 

	               addMappingEntry(a_schema, a_mapping, "salutation",  MAPITAGS.PR_DISPLAY_NAME_PREFIX) & 
	               addMappingEntry(a_schema, a_mapping, "url",  MAPITAGS.PR_BUSINESS_HOME_PAGE) & 
	               addMappingEntry(a_schema, a_mapping, "notice",  MAPITAGS.PR_BODY) & 
	               addMappingEntry(a_schema, a_mapping, "customerID",  0x3A4A001Fu) & 
	               addMappingEntry(a_schema, a_mapping, "vendorID",  MAPITAGS.PR_ACCOUNT) & 
	               addMappingEntry(a_schema, a_mapping, "birthdate",  MAPITAGS.PR_BIRTHDAY) & 
	               addMappingEntry(a_schema, a_mapping, "department",  MAPITAGS.PR_DEPARTMENT_NAME) & 
	               addMappingEntry(a_schema, a_mapping, "privateAddressState",  MAPITAGS.PR_HOME_ADDRESS_STATE_OR_PROVINCE) & 
	               addMappingEntry(a_schema, a_mapping, "privateAddressCountry",  MAPITAGS.PR_HOME_ADDRESS_COUNTRY) & 
	               addMappingEntry(a_schema, a_mapping, "privateAddressCity",  MAPITAGS.PR_HOME_ADDRESS_CITY) & 
	               addMappingEntry(a_schema, a_mapping, "privateAddressStreet",  MAPITAGS.PR_HOME_ADDRESS_STREET) & 
	               addMappingEntry(a_schema, a_mapping, "privateAddressPostalCode",  MAPITAGS.PR_HOME_ADDRESS_POSTAL_CODE) & 
	               addMappingEntry(a_schema, a_mapping, "initials",  MAPITAGS.PR_INITIALS) &
                   addPidLidEntry(a_schema, a_mapping, "mail", MAPIPids.Guids.PSETID_Address, MAPIPids.PidLidEmail1EmailAddress,  MAPITAGS.PT_STRING8) &
                   addPidLidEntry(a_schema, a_mapping, "mail2", MAPIPids.Guids.PSETID_Address, MAPIPids.PidLidEmail2EmailAddress, MAPITAGS.PT_STRING8) &
                   addPidLidEntry(a_schema, a_mapping, "mail3", MAPIPids.Guids.PSETID_Address, MAPIPids.PidLidEmail3EmailAddress, MAPITAGS.PT_STRING8) &
                      addMappingEntry(a_schema, a_mapping, "hasPhoto",  VDMappingEntryFlags.IsCacheOnly, createHasPictureColumn());
               

                // The picture data column comes from the shared base helper rather than a fixed
                // tag, so jpegPhoto uses whatever column that helper builds.
                IVDColumn col = MAPIMappingInitializer.createPictureDataColumn();

                VDImageTransferStrategySettings vdimts = new VDImageTransferStrategySettings(true);

            // jpegPhoto is added outside the & chain, so its outcome is not folded into
            // bSucceeded; it carries the IsSync flag and the image transfer settings built just
            // above.
            addMappingEntry(a_schema, a_mapping, "jpegPhoto",  VDMappingEntryFlags.IsSync, col, vdimts);
            return 0;
        }
    }

    /// <summary>
    /// Has no code of its own: all mapping creation comes from TMAPIMappingCreator, parameterised
    /// with MAPICFInitializer.
    /// </summary>
    public class MAPICFDefaultMapping
        : TMAPIMappingCreator<MAPICFInitializer>
    {
        /// <summary>
        /// The protected constructor allows construction only from derived code, not with new from
        /// outside.
        /// </summary>
        protected MAPICFDefaultMapping() : base() { }
    }
}
