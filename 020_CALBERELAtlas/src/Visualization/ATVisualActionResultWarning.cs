/*
 * Defines an action result whose Result is always Warning; it has the same three constructors as
 * the Ok and Error results, each delegating to ATVisualActionResult.
 */
using System.Runtime.Serialization;
using System;

namespace CALBEREL.Atlas.Visualization
{
    [DataContract]
    public class ATVisualActionResultWarning : ATVisualActionResult
    {
        public ATVisualActionResultWarning()
            : base()
        { }
        public ATVisualActionResultWarning(IATVisualParamObject param)
            : base(param)
        { }
        public ATVisualActionResultWarning(IATVisualParamObject param, DateTime modifyTimeStamp)
            : base(param, modifyTimeStamp)
        {
        }

        /// <summary>
        /// This is a constant getter, so a warning result cannot change its kind after it is
        /// created.
        /// </summary>
        public override ATVisualServices.EnActionResult Result
        {
            get { return ATVisualServices.EnActionResult.Warning; }
        }
    }
}
