using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// DCConfigLockedException
    /// </summary>
    [Serializable()]
    public class DCConfigLockedException:DCException
    {
        private string m_guid;

        /// <summary>
        /// Konstruktor DCConfigLockedException
        /// </summary>
        public DCConfigLockedException(string a_guid):base(GetMessage(a_guid))
        {
            // The guid is kept in its own field because GetMessage does not put it into the
            // message.
            m_guid = a_guid;
        }

        /// <summary>
        /// Konstruktor DCConfigLockedException
        /// </summary>
        public DCConfigLockedException(string a_guid,Exception a_innerException):base(GetMessage(a_guid),a_innerException)
        {
            m_guid = a_guid;
        }

        /// <summary>
        /// Konstruktor DCConfigLockedException
        /// </summary>
        protected DCConfigLockedException(SerializationInfo a_info, StreamingContext a_context) : base(a_info,a_context)
        {
            // The key must match the one written in GetObjectData.
            m_guid = a_info.GetValue("m_guid",typeof(string)) as string;
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo a_info,StreamingContext a_context)
        {
            base.GetObjectData(a_info,a_context);
            // The declared type is string, so an exception built with a null guid can also be
            // serialised.
            a_info.AddValue("m_guid",m_guid,typeof(string));
        }

        /// <summary>
        /// Guid des blockierenden Prozesses
        /// </summary>
        public string Guid
        {
            get
            {
                return m_guid;
            }
        }

        /// <summary>
        /// liefert darstellbare Fehlermeldung.
        /// </summary>
        protected static ATResourceString GetMessage(string a_guid)
        {
            // The guid argument is not used, so every connector gets the same message text.
            return ResX.Ids_OtherProcessModifyConnectorObj;
        }
    }
}
