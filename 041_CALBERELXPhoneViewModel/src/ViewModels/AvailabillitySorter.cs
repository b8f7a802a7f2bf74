/*
 * Orders agent and contact-observer pairs so that agents whose state is Available come before all
 * others.
 */
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.XPhone.Model;
using System;
using System.Collections;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    internal class AvailabillitySorter : IComparer
    {
        public int Compare(object x, object y)
        {
            var left = x as Tuple<ATCallCenterAgent, XPContactListObserver>;
            var right = y as Tuple<ATCallCenterAgent, XPContactListObserver>;

            // True means not Available; null items, non-pair objects and null agents also give
            // true, and false sorts before true.
            var leftAvailable = left?.Item1?.State != ATCallCenterAgentSimpleState.Available;
            var rightAvailable = right?.Item1?.State != ATCallCenterAgentSimpleState.Available;

            // Equal flags return 0, so the order within each group is not set here.
            return leftAvailable.CompareTo(rightAvailable);
        }
    }
}
