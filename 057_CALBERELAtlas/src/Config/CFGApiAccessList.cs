/*
 * Serializable parameter object holding the list of registered API clients, together with an
 * action code and the Guid of the selected client.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;

//-----------------------------------------------------------------------
namespace CALBEREL.Atlas.Config
{
  [DataContract]
  public class CFGApiAccessList : ATVisualParamObject
  {
    public CFGApiAccessList()
    {
      // The list starts empty rather than null, so callers can add to it right away.
      RegisteredClients = new List<CFGApiClient>();
      // The action code starts at 0, and nothing shown gives any other value a meaning.
      ActionType = 0;
    }

    #region properties

    [DataMember]
    public List<CFGApiClient> RegisteredClients { get; set; }

    [DataMember]
    public Int32 ActionType { get; set; }

    [DataMember]
    public String SelectedClientGuid { get; set; }

    #endregion properties

    public override String ToString()
    {
      return "CFGApiAccessList";
    }
  } // class CFGApiAccessList

} // namespace CALBEREL.Atlas.Config
