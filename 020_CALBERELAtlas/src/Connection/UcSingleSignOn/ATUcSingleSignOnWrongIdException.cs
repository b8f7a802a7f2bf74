/*
 * Exception with no state of its own; its serialization constructor and GetObjectData only pass
 * through to ATException.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
    [Serializable]
    public class ATUcSingleSignOnWrongIdException : ATException
    {
        public ATUcSingleSignOnWrongIdException()
           
        {
        }

        public ATUcSingleSignOnWrongIdException(
            SerializationInfo a_info,
            StreamingContext a_context)
            : base(a_info, a_context)
        {

        }

        /// <summary>
        /// Adds no fields, so nothing beyond the base class's data is written.
        /// </summary>
        public override void GetObjectData(
            SerializationInfo a_info,
            StreamingContext a_context)
        {
            base.GetObjectData(a_info, a_context);
        }
    }
}
