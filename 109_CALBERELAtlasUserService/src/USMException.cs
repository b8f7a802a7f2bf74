/*
 * Defines the user service's exception types. USMException carries a resource-based message and,
 * optionally, an inner exception, and groups its numeric reminder error codes in Code. The
 * too-many-subscriptions and wrong-subscription-id exceptions derive directly from ATException,
 * not from USMException. The wrong-id exception keeps the rejected ID and writes it into
 * serialization data under the key "SubID", so the ID survives a serialization round trip.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Resource;


namespace CALBEREL.Atlas.UserService
{
    [Serializable]
    public class USMException : ATException
    {
        public class Code
        {
            public const int ReminderNoAccessRights = 100;
            public const int ReminderNoSubscription = 101;
        }


        #region Constructors

        public USMException()
        {
        }

        public USMException(ATResourceString a_message)
            : base(a_message)
        {
        }

        public USMException(ATResourceString a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        {
        }

        protected USMException(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
        }

        #endregion
    }


    [Serializable]
    public class USMExceptionTooMuchSubscriptions : ATException
    {
        /// <summary>
        /// Takes a fixed message from the resource strings, with no arguments.
        /// </summary>
        public USMExceptionTooMuchSubscriptions()
            : base(ResX.Ids_ExcTooMuchSubscriptionsObj)
        {
        }

        protected USMExceptionTooMuchSubscriptions(
            SerializationInfo a_info,
            StreamingContext a_context)
            : base(a_info, a_context)
        {
        }
    }


    [Serializable]
    public class USMExceptionWrongSubscriptionID : ATException
    {
        public UInt64 SubscriptionID { get; private set; }

        public USMExceptionWrongSubscriptionID(UInt64 a_SubscriptionID)
            : base(ResX.Ids_ExcWrongSubscriptionIDObj(a_SubscriptionID))
        {
            SubscriptionID = a_SubscriptionID;
        }

        protected USMExceptionWrongSubscriptionID(SerializationInfo a_info, StreamingContext a_context)
            : base(a_info, a_context)
        {
            // A missing or unreadable "SubID" entry is swallowed, which leaves SubscriptionID at 0
            // instead of failing deserialization.
            try
            {
                SubscriptionID = a_info.GetUInt64("SubID");
            }
            catch { }
        }

        public override void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
            // Must use the same key that the serialization constructor reads.
            a_info.AddValue("SubID", SubscriptionID);
        }
    }
}
