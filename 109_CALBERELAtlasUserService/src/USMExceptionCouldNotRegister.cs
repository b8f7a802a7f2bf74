/*
 * An ATException for failed registrations that keeps a subscription ID, writes it into
 * serialization data under "SubID" and restores it in the serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserService
{
    [Serializable]
    public class USMExceptionCouldNotRegister : ATException
    {
        public UInt64 SubscriptionID { get; private set; }


        public USMExceptionCouldNotRegister(ATResourceString a_message, Exception a_inner)
            : base(a_message, a_inner)
        {
        }

        protected USMExceptionCouldNotRegister(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
            // There is no guard here, so if "SubID" is absent, GetUInt64 throws and
            // deserialization fails.
            SubscriptionID = a_info.GetUInt64("SubID");
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
            a_info.AddValue("SubID", SubscriptionID);
        }
    }
}
