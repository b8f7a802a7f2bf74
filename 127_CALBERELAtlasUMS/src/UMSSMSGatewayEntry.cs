/*
 * Holds the settings common to SMS gateway entries: name, gateway type, UCP/TAP subtype, use type,
 * routing role, Guid, modify time stamp and a new-entry flag. The Guid arrives through the
 * constructor and the gateway type has no public setter, so subclasses fix it. Clone and CloneBase
 * build a fresh entry with the same Guid and fill it through CopyTo, and deserialization marks the
 * time stamp as UTC.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// SMS gateway entry
    /// </summary>
    [Serializable]
    public class UMSSMSGatewayEntry
    {
        #region Enums
       
        /// <summary>
        /// Numbering starts at Unknown = 0, so a freshly constructed base entry reports Unknown
        /// until a subclass or CopyTo sets another type.
        /// </summary>
        public enum EnGatewayType : int
        {
            Unknown = 0,
            Http,
            GsmModem,
            UcpTap,
        } // enum EnGatewayType

        public enum EnSubTypeUcpTap : int
        {
            Unknown = 0,
            Ucp,
            Ucp50,
            Ucp60,
            Tap,
        } // enum EnSubTypeUcpTap

        public enum EnUseType : int
        {
            Unknown = 0,
            UseTcpIp,
            UseModem,
            UseCapi,
        } // enum EnUseType

        public enum EnUseRouting : int
        {
            Unknown = 0,
            NotUsed,
            Used,
            DefaultGateway,
        } // enum EnUseRouting

        /// <summary>
        /// Number formats
        /// </summary>
        public enum EnNumberFormat : int
        {
            Unknown = 0,
            NullNull = 1,
            Original = 2,
            E164 = 3,
            /// <summary>
            /// NullNull is 1, so Last evaluates to 3, the same value as E164.
            /// </summary>
            Last = NullNull + 2, // add 1 for new enum
        }
        #endregion

        #region constructor
        /// <summary>
        /// Only the Guid is taken here; every other field keeps its initializer, such as an empty
        /// name and IsNewGateway true.
        /// </summary>
        public UMSSMSGatewayEntry(ATGuid a_Guid)
        {
            m_Guid = a_Guid;

        } // UMSSMSGatewayEntry
        #endregion

        #region public methods

        /// <summary>
        /// Virtual so a subclass can return its own type; here the copy is a base entry sharing
        /// this Guid, with the fields CopyTo covers.
        /// </summary>
        public virtual UMSSMSGatewayEntry Clone()
        {
            UMSSMSGatewayEntry clone = new UMSSMSGatewayEntry(this.Guid);

            CopyTo(clone);

            return clone;

        } // Clone

        /// <summary>
        /// Copies only the local data
        /// </summary>
        /// <returns></returns>
        public UMSSMSGatewayEntry CloneBase()
        {
            // Built the same way as Clone but not virtual, so on a subclass instance it still
            // yields a plain base entry holding only the base fields.
            UMSSMSGatewayEntry clone = new UMSSMSGatewayEntry(this.Guid);

            CopyTo(clone);

            return clone;

        } // CloneBase
        #endregion

        #region protected methods

        /// <summary>
        /// Copies every base field except the Guid, which the target already received through its
        /// constructor.
        /// </summary>
        protected void CopyTo(UMSSMSGatewayEntry a_to)
        {
            a_to.m_GatewayName = this.m_GatewayName;
            a_to.m_GatewayType = this.m_GatewayType;
            a_to.m_IsNewGateway = this.m_IsNewGateway;
            a_to.m_ModifyTimeStamp = this.m_ModifyTimeStamp;
            a_to.m_SubTypeUcpTap = this.m_SubTypeUcpTap;
            a_to.m_UseRouting = this.m_UseRouting;
            a_to.m_UseType = this.m_UseType;

        } // CopyTo

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // SpecifyKind only relabels the value as UTC without shifting it, so a stamp that held
            // local time keeps its clock reading.
            m_ModifyTimeStamp = DateTime.SpecifyKind(m_ModifyTimeStamp, DateTimeKind.Utc);

        } // OnDeserializedMethod

        #endregion

        #region protected members
        /// <summary>
        /// Name
        /// </summary>
        protected string m_GatewayName = "";

        /// <summary>
        /// GatewayType
        /// </summary>
        protected EnGatewayType m_GatewayType;

        /// <summary>
        /// SubTypeUcpTap
        /// </summary>
        protected EnSubTypeUcpTap m_SubTypeUcpTap;

        /// <summary>
        /// UseType
        /// </summary>
        protected EnUseType m_UseType;

        /// <summary>
        /// UseRouting
        /// </summary>
        protected EnUseRouting m_UseRouting;

        /// <summary>
        /// Guid
        /// </summary>
        protected ATGuid m_Guid = ATGuid.EmptyGuid();

        /// <summary>
        /// ModifyTimeStamp
        /// </summary>
        protected DateTime m_ModifyTimeStamp = DateTime.Now;

        /// <summary>
        /// IsNewGateway
        /// </summary>
        protected bool m_IsNewGateway = true;
        #endregion


        #region public properties
        /// <summary>
        /// No setter, so only derived classes or CopyTo can change the type.
        /// </summary>
        public EnGatewayType GatewayType
        {
            get { return m_GatewayType;}
        }

        public EnSubTypeUcpTap SubTypeUcpTap
        {
            get { return m_SubTypeUcpTap;}
            set { m_SubTypeUcpTap = value; }
        }

        public EnUseType UseType
        {
            get { return m_UseType;}
            set { m_UseType = value; }
        }

        public EnUseRouting UseRouting
        {
            get { return m_UseRouting; }
            set { m_UseRouting = value; }
        }


        public string GatewayName
        {
            get { return m_GatewayName;}
            set { m_GatewayName = value; }
        }

        /// <summary>
        /// Fixed for the life of the entry; clones reuse it rather than getting a new one.
        /// </summary>
        public ATGuid Guid
        {
            get { return m_Guid; }
        }

        public DateTime ModifyTimeStamp
        {
            get { return m_ModifyTimeStamp; }
            set { m_ModifyTimeStamp = value; }
        }

        public bool IsNewGateway
        {
            get { return m_IsNewGateway;}
            set { m_IsNewGateway = value; }
        }
        #endregion
    }
}
