/*
 * Two tab bits, Contact 1 and Request 2; All is 3, both set.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum CtrlContactTabs
{
  None      = 0,
  Contact   = 1,
  Request   = 2,
  All       = 3
}
