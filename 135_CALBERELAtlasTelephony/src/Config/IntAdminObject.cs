/*
 * Wraps an admin object's data in two serializable value types, one for requests coming in and one
 * for results going out. Each exposes the wrapped data's Guid, Type and IsEmpty through read-only
 * properties. An IN value can be cast explicitly to an OUT value, and both start with Watch set to
 * ATTAdminObjectWatch.Null.
 */
using System;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Telephony.Config
{
    [Serializable]
    public struct IntAdminObjectDataIN
    {
        private ATTAdminObjectData m_data;
        /// <summary>
        /// The this() call sets every field and auto-property to its default first, so Config is
        /// left at its default and only Watch gets an explicit start value.
        /// </summary>
        public IntAdminObjectDataIN(ATTAdminObjectData a_data)
            : this()
        {
            m_data = a_data;
            Watch = ATTAdminObjectWatch.Null;
        }

        #region public properties
        #region serializable
        public ATTAdminObjectWatch Watch { get; set; }

        public ATTConfigObjectSerial Config { get; set; }
        #endregion

        public ATTAdminObjectData Data { get { return m_data; } }
        public CALBEREL.Atlas.ATGuid Guid { get { return m_data.Guid; } }
        public ATTAdminObject Type { get { return m_data.Type; } }
        public bool IsEmpty { get { return m_data.IsEmpty; } }
        #endregion public properties

        #region public operators and casting
        /// <summary>
        /// Only Data and Watch are carried over: Config is dropped, and the new value's State,
        /// PbxLineUsage and trace tables keep their defaults.
        /// </summary>
        public static explicit operator CALBEREL.Atlas.Telephony.Config.IntAdminObjectDataOUT(IntAdminObjectDataIN a_obj) { return new IntAdminObjectDataOUT(a_obj.Data) { Watch = a_obj.Watch }; }
        #endregion

        #region public creation
        /// <summary>
        /// Wraps ATTAdminObjectData.EmptyData(), so IsEmpty reports whatever that data reports.
        /// </summary>
        public static IntAdminObjectDataIN EmptyData() { return new IntAdminObjectDataIN(ATTAdminObjectData.EmptyData()); }
        #endregion
    }   // end IntAdminObjectDataIN

    [Serializable]
    public struct IntAdminObjectDataOUT
    {
        private ATTAdminObjectData m_data;
        public IntAdminObjectDataOUT(ATTAdminObjectData a_data)
            : this()
        {
            m_data = a_data;
            Watch = ATTAdminObjectWatch.Null;
        }

        #region public properties
        #region serializable

        public ATTAdminObjectWatch Watch { get; set; }

        public ATTAdminObjectState State { get; set; }

        public ATTConfigObjectSerial Config { get; set; }

        public ATTAdminPBXLineUsage[] PbxLineUsage { get; set; }

        public ATTAdminTableData PbxLineStateTrace { get; set; }

        public ATTAdminTableData PbxLineDebugTrace { get; set; }

        #endregion serializable
        public ATTAdminObjectData Data { get { return m_data; } }
        public CALBEREL.Atlas.ATGuid Guid { get { return m_data.Guid; } }
        public ATTAdminObject Type { get { return m_data.Type; } }
        public bool IsEmpty { get { return m_data.IsEmpty; } }
        #endregion public properties

        #region public creation
        public static IntAdminObjectDataOUT EmptyData() { return new IntAdminObjectDataOUT(ATTAdminObjectData.EmptyData()); }
        #endregion
    }   // end IntAdminObjectDataOUT
}
