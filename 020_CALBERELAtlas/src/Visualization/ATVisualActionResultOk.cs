/*
 * Defines an action result whose Result is always Ok; each constructor forwards its arguments
 * unchanged to the ATVisualActionResult base constructor.
 */
using System.Runtime.Serialization;
using System;

namespace CALBEREL.Atlas.Visualization
{
    [DataContract]
    public class ATVisualActionResultOk : ATVisualActionResult
    {
        public ATVisualActionResultOk()
            : base()
        { }

        public ATVisualActionResultOk(IATVisualParamObject param)
            : base(param)
        { }

        public ATVisualActionResultOk(IATVisualParamObject param, DateTime modifyTimeStamp)
            : base(param, modifyTimeStamp)
        {
        }

        /// <summary>
        /// The kind comes from the class chosen at construction; no field stores it.
        /// </summary>
        public override ATVisualServices.EnActionResult Result
        {
            get { return ATVisualServices.EnActionResult.Ok; }
        }
    }
}
