/*
 * One bit per tab; All is 15, the OR of 1, 2, 4 and 8.
 */
using System;

namespace CALBEREL.XPhone.Enums;

[Flags]
public enum CallCenterQueueDetailsTabs
{
  None       = 0,
  Overview   = 1,
  Supervisor = 2,
  Member     = 4,
  Exclusions = 8,
  All        = 15
}
