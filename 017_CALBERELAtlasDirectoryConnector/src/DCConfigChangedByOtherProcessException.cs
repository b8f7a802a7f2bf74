/*
 * Exception raised when another process has changed a connector configuration. Its message is a
 * resource string built from the connector guid. The Guid property reads that guid back from the
 * resource string's parameters, so there is no separate field holding it.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.DirectoryConnector
{
    /// <summary>
    /// DCConfigChangedByOtherProcessException
    /// </summary>
    [Serializable()]
    public class DCConfigChangedByOtherProcessException:DCException
    {
        /// <summary>
        /// Konstruktor DCConfigChangedByOtherProcessException
        /// </summary>
        public DCConfigChangedByOtherProcessException(string a_guid):base(GetMessage(a_guid))
        {
        }

        /// <summary>
        /// Konstruktor DCConfigChangedByOtherProcessException
        /// </summary>
        protected DCConfigChangedByOtherProcessException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context)
        {
        }

        /// <summary>
        /// Property Guid
        /// </summary>
        public string Guid
        {
            get
            {
                // This takes the first parameter of the stored resource string, so it depends on
                // GetMessage passing the guid as the only argument; a different parameter layout
                // would change what Guid returns.
                return ((object[]) this.m_rs.Params)[0].ToString();
            }
        }

        /// <summary>
        /// liefert darstellbare Fehlermeldung.
        /// </summary>
        protected static ATResourceString GetMessage(string a_guid)
        {
            return ResX.Ids_DCConfigChangedByOtherProcessExceptionObj(a_guid);
        }
    }
}
