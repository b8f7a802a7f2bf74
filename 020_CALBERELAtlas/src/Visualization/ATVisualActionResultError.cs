/*
 * Defines an action result whose Result is always Error; each constructor passes its parameter
 * object and modification timestamp unchanged to ATVisualActionResult.
 */
using System.Runtime.Serialization;
using System;

namespace CALBEREL.Atlas.Visualization
{
    [DataContract]
    public class ATVisualActionResultError : ATVisualActionResult
    {
        public ATVisualActionResultError()
            : base()
        { }

        public ATVisualActionResultError(IATVisualParamObject param)
            : base(param)
        { }

        public ATVisualActionResultError(IATVisualParamObject param, DateTime modifyTimeStamp)
            : base(param, modifyTimeStamp)
        {
        }

        /// <summary>
        /// The result kind is set by which class is built; no field stores it.
        /// </summary>
        public override ATVisualServices.EnActionResult Result
        {
            get { return ATVisualServices.EnActionResult.Error; }
        }
    }
}
