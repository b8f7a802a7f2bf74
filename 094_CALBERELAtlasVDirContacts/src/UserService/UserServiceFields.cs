/*
 * Defines the user-service field names and one shared VDCField per name, each typed to the data it
 * holds. Field initializers build the name-keyed lookup and then the list of its values. The
 * static constructor then locks the extensions of every field and registers value and field types
 * for JSON serialization of contacts. Because these instances are shared, all callers see the same
 * fields. Accessing Init, Lookup or Fields first runs this setup, but reading a constant does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts.Internal;

namespace CALBEREL.Atlas.VDir.Contacts.UserService
{
    public static class UserServiceFields
    {
        /// <summary>
        /// Each constant's value is also the name given to its VDCField and its key in the lookup.
        /// </summary>
        public const string us_user = "us_user";
        public const string us_userIMAddress = "us_userIMAddress";
        public const string us_userStatus = "us_userStatus";
        public const string us_precenseFlags = "us_precenseFlags";
        public const string us_precenseState = "us_precenseState";
        public const string us_precense = "us_precense";
        /// <summary>
        /// The team and company text fields are created as non-generic VDCField instances, while
        /// every other name gets a typed VDCField&lt;T&gt;.
        /// </summary>
        public const string us_teamText = "us_teamText";
        public const string us_companyText = "us_companyText";
        public const string us_presencePeriod = "us_presencePeriod";
        public const string us_telState = "us_telState";
        public const string us_telStateDetail = "us_telStateDetail";
        public const string us_imState = "us_imState";
        public const string us_pickupState = "us_pickupState";
        public const string us_callCenterState = "us_callCenterState";
        public const string us_roleAndRights = "us_roleAndRights";
        public const string us_webRTC = "us_webRTC";


        /// <summary>
        /// Keyed by field name, so each name can appear only once; a duplicate key makes the type
        /// initializer throw.
        /// </summary>
        static readonly IReadOnlyDictionary<string, VDCField> m_lookup = new Dictionary<string, VDCField>()
        {
            {us_user, new VDCField<ATUri>(us_user)},
            {us_userIMAddress, new VDCField<ATUri>(us_userIMAddress)},
            {us_userStatus, new VDCField<USMUserStatusFlags>(us_userStatus)},
            {us_precenseFlags, new VDCField<USMPresenceState>(us_precenseFlags)},
            {us_precenseState, new VDCField<AUPAppointmentStatus>(us_precenseState)},
            {us_precense, new VDCField<bool>(us_precense)},
            {us_teamText, new VDCField(us_teamText)},
            {us_companyText, new VDCField(us_companyText)},
            {us_presencePeriod, new VDCField<AUPPeriod>(us_presencePeriod)},
            {us_telState, new VDCField<USMDataTelephoneState>(us_telState)},
            {us_imState, new VDCField<CALBEREL.Atlas.IM.IMState>(us_imState)},
            {us_pickupState, new VDCField<USMDataPickupCalls>(us_pickupState)},
            {us_telStateDetail, new VDCField<USMDataTelephoneDetail>(us_telStateDetail)},
            {us_callCenterState, new VDCField<USMDataCallCenterState>(us_callCenterState)},
            {us_roleAndRights, new VDCField<USMDataRoleAndRights>(us_roleAndRights)},
            { us_webRTC, new VDCField<USMDataWebRTC>(us_webRTC)},
        };

        /// <summary>
        /// This must stay declared after m_lookup. Static initializers run in textual order, and
        /// m_lookup must already be built when this list reads its values.
        /// </summary>
        static readonly IReadOnlyList<VDCField> m_fields = m_lookup.Values.ToList().AsReadOnly();

        /// <summary>
        /// This runs after all static field initializers, so both collections exist here. The list
        /// is copied with ToList because IReadOnlyList has no ForEach.
        /// </summary>
        static UserServiceFields()
        {
            //Make the field extensions read-only
            m_fields.ToList().ForEach(x => x.MakeExtensionsReadonly());

            //Register types for generic Json serialization
            VDCContact.AddKnownTypes(new Type[]{
                typeof(AUPAppointmentStatus),
                typeof(USMPresenceState),
                typeof(AUPPeriod),
                typeof(USMDataTelephoneState),
                typeof(USMDataTelephoneDetail),
                typeof(IM.IMState),
                typeof(USMDataPickupCalls),
                typeof(VDCField<AUPAppointmentStatus>),
                typeof(VDCField<USMPresenceState>),
                typeof(VDCField<AUPPeriod>),
                typeof(VDCField<USMDataTelephoneState>),
                typeof(VDCField<USMDataTelephoneDetail>),
                typeof(VDCField<CALBEREL.Atlas.IM.IMState>),
                typeof(VDCField<USMDataPickupCalls>)});
        }

        /// <summary>
        /// Build up the logic inside static constructor
        /// </summary>
        public static void Init()
        { }

        /// <summary>
        /// Reading this or Fields runs the static constructor first, so callers never see fields
        /// whose extensions are still writable.
        /// </summary>
        public static IReadOnlyDictionary<string, VDCField> Lookup => m_lookup;

        /// <summary>
        /// These are the same instances as the lookup's values, exposed as a read-only list.
        /// </summary>
        public static IReadOnlyList<VDCField> Fields => m_fields;
    }
}
