using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
  internal class XPDeviceComparer : IComparer<IXPDevice>
  {
    public int Compare(IXPDevice x, IXPDevice y)
    {
      if (ReferenceEquals(x, y))
        return 0;
      // Null sorts before any device.
      if (x == null)
        return -1;
      if (y == null)
        return 1;

      // A softphone goes after a non-softphone only if it is the primary device or the other one
      // is FMC. Otherwise the pair falls through to ID order.
      if (x.IsSoftphoneDevice() && !y.IsSoftphoneDevice())//x will be the last object
      {
        if (x.IsPrimaryDevice || y.Type == XPDeviceType.FMC)
          return 1;
      }
      else if (y.IsSoftphoneDevice() && !x.IsSoftphoneDevice())//y will be the last object
      {
        if (y.IsPrimaryDevice || x.Type == XPDeviceType.FMC)
          return -1;
      }
      else if (x.IsSoftphoneDevice() && y.IsSoftphoneDevice())//sort by number descending (starting by the highest number)
        return y.ID.CompareTo(x.ID);

      return x.ID.CompareTo(y.ID);
    }

    public static readonly XPDeviceComparer Default = new XPDeviceComparer();
  }
}
