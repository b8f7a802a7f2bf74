using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// DCErrorInConfigException
    /// </summary>
    [Serializable()]
    public class DCErrorInConfigException:DCException
    {
        private string m_connectorName;

        /// <summary>
        /// Konstruktor DCErrorInConfigException
        /// </summary>
        /// <param name="a_connectorName">Name des Connectors</param>
        /// <param name="a_originalMessage">Originalfehlermeldung</param>
        public DCErrorInConfigException(string a_connectorName,String a_originalMessage):base(GetMessage(a_connectorName,a_originalMessage))
        {
            // Kept in its own field because the message is built only from the original message.
            m_connectorName=a_connectorName;
        }
      
        /// <summary>
        /// Konstruktor DCErrorInConfigException
        /// </summary>
        protected DCErrorInConfigException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
            // The key must match the one written in GetObjectData.
            m_connectorName = a_info.GetValue("m_connectorName",typeof(string)) as string;
        }

        /// <summary>
        /// GetObjectData
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo a_info,StreamingContext a_context)
        {
            base.GetObjectData(a_info,a_context);
            // The declared type is string, so an exception built with a null connector name can
            // also be serialised.
            a_info.AddValue("m_connectorName",m_connectorName,typeof(string));
        }

        /// <summary>
        /// Property für den Connectornamen
        /// </summary>
        public string ConnectorName
        {
            get
            {
                return m_connectorName;
            }
        }

        /// <summary>
        /// liefert darstellbare Fehlermeldung.
        /// </summary>
        protected static ATResourceString GetMessage(string a_connectorName,String a_originalMessage)
        {
            // The connector name is not used, so the message carries only the original text.
            return ResX.Ids_EmptyResourceObj(a_originalMessage);
        }
    }
}
