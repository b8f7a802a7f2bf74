using System;
using System.Linq;
using CALBEREL.Atlas.Settings;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// An internal class used for the serialized values of file "UMSPAMessageWaitingCmd.cfg" 
    /// </summary>
    [Serializable]
    public class UMSPAMessageWaitingSerial : ATServerSettings
    {
        #region Params

        /// <summary>
        /// The MWI type
        /// </summary>
        private string m_MWIType = UMSPAMessageWaitingSerial.MWITypeConst.CAPI_SUPPLEMENTARY;

        /// <summary>
        /// The two type lists and their display-name lists are separate collections; nothing here
        /// keeps their lengths or order aligned.
        /// </summary>
        private ATStringCollection m_MWITypeList = new ATStringCollection();

        private ATStringCollection m_MWITypeListDisplayNames = new ATStringCollection();

        /// <summary>
        /// Calling-id type list, paired by index with m_MWICallingIdTypeListDisplayNames only by
        /// convention.
        /// </summary>
        private ATStringCollection m_MWICallingIdTypeList = new ATStringCollection();

        private ATStringCollection m_MWICallingIdTypeListDisplayNames = new ATStringCollection();

        /// <summary>
        /// On and off settings are kept as two independent field groups, so both can be enabled at
        /// the same time.
        /// </summary>
        private bool m_MWICapiOn;

        /// <summary>
        /// Expected to hold one of the MWICallingIdTypeConst strings; the empty default matches
        /// none of them.
        /// </summary>
        private string m_MWICapiOnCallingIdType = "";

        /// <summary>
        /// Used when the calling-id type is FIXED or FROM_TEMPLATE, as described on
        /// MWICallingIdTypeConst.
        /// </summary>
        private string m_MWICapiOnCallingId = "";

        private string m_MWICapiOnCode = "";

        private string m_MWICapiOnPost = "";

        /// <summary>
        /// Off group mirroring the on group field by field.
        /// </summary>
        private bool m_MWICapiOff;

        private string m_MWICapiOffCallingIdType = "";

        private string m_MWICapiOffCallingId = "";

        private string m_MWICapiOffCode = "";

        private string m_MWICapiOffPost = "";

        /// <summary>
        /// A property of m_MWIType
        /// </summary>
        public string MWIType
        {
            // Defaults to CAPI_SUPPLEMENTARY. Any string is accepted, including values outside
            // MWITypeConst.
            get { return m_MWIType; }
            set { m_MWIType = value; }
        }

        /// <summary>
        /// A property of m_MWITypeList
        /// </summary>
        public ATStringCollection MWITypeList
        {
            get { return m_MWITypeList; }
            set { m_MWITypeList = value; }
        }

        /// <summary>
        /// A property of m_MWITypeListDisplayNames
        /// </summary>
        public ATStringCollection MWITypeListDisplayNames
        {
            get { return m_MWITypeListDisplayNames; }
            set { m_MWITypeListDisplayNames = value; }
        }

        /// <summary>
        /// A property of m_MWICallingIdTypeList
        /// </summary>
        public ATStringCollection MWICallingIdTypeList
        {
            get { return m_MWICallingIdTypeList; }
            set { m_MWICallingIdTypeList = value; }
        }

        /// <summary>
        /// A property of m_MWICallingIdTypeListDisplayNames
        /// </summary>
        public ATStringCollection MWICallingIdTypeListDisplayNames
        {
            get { return m_MWICallingIdTypeListDisplayNames; }
            set { m_MWICallingIdTypeListDisplayNames = value; }
        }

        /// <summary>
        /// A property of MWICapiOn member variable
        /// </summary>
        public bool MWICapiOn
        {
            get { return m_MWICapiOn; }
            set { m_MWICapiOn = value; }
        }

        /// <summary>
        /// A property of MWICapiOnCallingIdType member variable
        /// </summary>
        public string MWICapiOnCallingIdType
        {
            get { return m_MWICapiOnCallingIdType; }
            set { m_MWICapiOnCallingIdType = value; }
        }

        /// <summary>
        /// A property of MWICapiOnCallingId member variable
        /// </summary>
        public string MWICapiOnCallingId
        {
            get { return m_MWICapiOnCallingId; }
            set { m_MWICapiOnCallingId = value; }
        }

        /// <summary>
        /// A property of MWICapiOnCode member variable
        /// </summary>
        public string MWICapiOnCode
        {
            get { return m_MWICapiOnCode; }
            set { m_MWICapiOnCode = value; }
        }

        /// <summary>
        /// A property of MWICapiOnPost member variable
        /// </summary>
        public string MWICapiOnPost
        {
            get { return m_MWICapiOnPost; }
            set { m_MWICapiOnPost = value; }
        }

        /// <summary>
        /// A property of MWICapiOff member variable
        /// </summary>
        public bool MWICapiOff
        {
            get { return m_MWICapiOff; }
            set { m_MWICapiOff = value; }
        }

        /// <summary>
        /// A property of MWICapiOffCallingIdType member variable
        /// </summary>
        public string MWICapiOffCallingIdType
        {
            get { return m_MWICapiOffCallingIdType; }
            set { m_MWICapiOffCallingIdType = value; }
        }

        /// <summary>
        /// A property of MWICapiOffCallingId member variable
        /// </summary>
        public string MWICapiOffCallingId
        {
            get { return m_MWICapiOffCallingId; }
            set { m_MWICapiOffCallingId = value; }
        }

        /// <summary>
        /// A property of MWICapiOffCode member variable
        /// </summary>
        public string MWICapiOffCode
        {
            get { return m_MWICapiOffCode; }
            set { m_MWICapiOffCode = value; }
        }

        /// <summary>
        /// A property of MWICapiOffPost member variable
        /// </summary>
        public string MWICapiOffPost
        {
            get { return m_MWICapiOffPost; }
            set { m_MWICapiOffPost = value; }
        }
        #endregion

        #region ctor
        /// <summary>
        /// UMSPAMessageWaitingSerial constructor
        /// </summary>
        public UMSPAMessageWaitingSerial(ATGuid a_guid, DateTime a_modifyTimeStamp)
            : base(a_guid, a_modifyTimeStamp)
        {
            //---
        }
        #endregion

        /// <summary>
        /// The MWI types
        /// </summary>
        public class MWITypeConst
        {
            /// <summary>
            /// MWI activated by CAPI message, PA decodes the codes and effects
            /// </summary>
            public const string CAPI = "CAPI";

            /// <summary>
            /// MWI activated by CAPI facillity, a flag at the end
            /// </summary>
            public const string CAPI_SUPPLEMENTARY = "CAPI_SUPPLEMENTARY";

            /// <summary>
            /// MWI activated by API
            /// </summary>
            public const string CTI_INTERFACE = "CTI_INTERFACE";

            /// <summary>
            /// MWI deactived by CAPI facillity, deactive all MWI types
            /// </summary>
            public const string MWI_OFF = "MWI_OFF";
        }

        /// <summary>
        /// The methods for setting the calling id for CAPI
        /// </summary>
        public class MWICallingIdTypeConst
        {
            /// <summary>
            /// Calling id is the same as the subscriber's extension number
            /// </summary>
            public const string EXTENSION = "EXTENSION";

            /// <summary>
            /// Fixed calling id, see MWICallingId, use only decimals
            /// </summary>
            public const string FIXED = "FIXED";

            /// <summary>
            /// Calling id is generated from the template, see MWICallingId method, 
            /// * The subscriber's extension number
            /// # The last digits from subscriber's potentially available longer number
            /// </summary>
            public const string FROM_TEMPLATE = "FROM_TEMPLATE";
        }
    }
}
