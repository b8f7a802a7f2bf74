/*
 * Orders calls, or media wrapping calls, by a state weight from ATTCltRoot.WeightCallState. Two
 * shared instances exist, and they differ only in the weighting mode. Null entries and calls
 * without a BaseCall sort last. Identical references or identical base calls compare equal, and an
 * exception during weighting also yields 0.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.XPhone.Model
{
    internal class XPCallComparer : IComparer<XPCall>, IComparer<XPCMedia<XPCall>>
    {
        #region Functions 

        public int Compare(XPCall x, XPCall y)
        {
            if (x == y) return 0;
            if (x == null || x.BaseCall == null) return 1;
            if (y == null || y.BaseCall == null) return -1;
            if (x.BaseCall == y.BaseCall) return 0;

            try
            {
                int xcs = ATTCltRoot.WeightCallState(x.BaseCall.State, x.BaseCall.Flags, Mode);
                int ycs = ATTCltRoot.WeightCallState(y.BaseCall.State, y.BaseCall.Flags, Mode);
                // Higher weight sorts first: with x weighing 3 and y weighing 5 the result is 2,
                // so y comes before x.
                return ycs - xcs;
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Applies the same null rules to the media and their Source, then delegates to the call
        /// comparison.
        /// </summary>
        int IComparer<XPCMedia<XPCall>>.Compare(XPCMedia<XPCall> x, XPCMedia<XPCall> y)
        {
            if (x == y) return 0;
            if (x == null || x.Source == null) return 1;
            if (y == null || y.Source == null) return -1;

            if (x.Source == y.Source) return 0;

            return Compare(x.Source, y.Source);
        }

        #endregion

        #region Members

        public static readonly XPCallComparer PreferSignalling = new XPCallComparer(ATTCltRoot.WeightCallStateMode.PreferSignalling);
        public static readonly XPCallComparer PreferConnected = new XPCallComparer(ATTCltRoot.WeightCallStateMode.PreferConnected);

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so PreferSignalling and PreferConnected are the only instances.
        /// </summary>
        private XPCallComparer(ATTCltRoot.WeightCallStateMode a_mode)
        {
            Mode = a_mode;
        }

        #endregion

        #region Properties

        public ATTCltRoot.WeightCallStateMode Mode { get; private set; }


        #endregion
    }
}
