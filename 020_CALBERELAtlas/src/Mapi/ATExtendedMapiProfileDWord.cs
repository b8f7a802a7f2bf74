/*
 * Pairs an integer with a flag saying whether it was set. Clear returns both to false and 0, and
 * the static IsValid treats a null instance as invalid.
 */
using System;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// aggregated flag container
    /// </summary>
    public class ATExtendedMapiProfileDWord
    {
        #region public methods

        public Boolean Valid
        {
            get;
            set;
        }

        public Int32 Value
        {
            get;
            set;
        }

        public static Boolean IsValid(ATExtendedMapiProfileDWord dwv)
        {
            if (null == dwv)
            {
                return false;
            }

            return dwv.Valid;
        }

        public void Clear()
        {
            Valid = false;
            Value = 0;
        }
        #endregion
    }
}
