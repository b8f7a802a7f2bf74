/*
 * Exception type with no fields of its own. The serialization constructor and GetObjectData only
 * forward to ATException.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
    [Serializable]
    public class ATUcSingleSignOnNoConnection : ATException
    {
        public ATUcSingleSignOnNoConnection()
        {
        }

        public ATUcSingleSignOnNoConnection(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
        }
    }
}
