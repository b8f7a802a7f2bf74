/*
 * Maps each graph app purpose to its localized display text from the ResX resources.
 */
using System;
using System.Resources;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config
{
  public static class CFGGraphAppPurposeExtensions
  {
      public static String GetLocalizedAppPurposeString(this CFGGraphAppPurpose graphAppPurpose)
      {
          switch (graphAppPurpose)
          {
              case CFGGraphAppPurpose.Other:
                  return ResX.Ids_CFGGraphAppPurpose_Other;
              case CFGGraphAppPurpose.ClientCalendarSync:
                  return ResX.Ids_CFGGraphAppPurpose_ClientCalendarSync;
              case CFGGraphAppPurpose.ServerCalendarSync:
                  return ResX.Ids_CFGGraphAppPurpose_ServerCalendarSync;
              case CFGGraphAppPurpose.ServerContactSync:
                  return ResX.Ids_CFGGraphAppPurpose_ServerContactSync;
              // Values without a case, such as a numeric value cast to the enum, fall through to
              // here. Their ToString output, for example "7", is passed to the formatted
              // unknown-purpose resource.
              default:
                  return ResX.Ids_CFGGraphAppPurpose_Unknown(graphAppPurpose.ToString());
          }
      }
  }
}
