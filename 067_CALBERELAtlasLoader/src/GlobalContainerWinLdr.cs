/*
 * Holds a serializable name and id pair describing a module, plus a constant-only holder for
 * loader settings. Those settings are the server-state check interval and the identifiers and base
 * names used to locate the loader's resources. Private constructors keep the constant holders from
 * being instantiated.
 */
using System;

namespace CALBEREL.Atlas.Loader
{
  [Serializable]
  public class LDAtlasModuleInfo
  {
    public string Name { get { return m_name; } }
    public string Id { get { return m_id; } }

    /// <summary>
    /// Takes the name before the id. Both are strings, so swapping the arguments compiles and
    /// silently swaps Name and Id.
    /// </summary>
    public LDAtlasModuleInfo(string a_name, string a_id)
    {
      m_id = a_id;
      m_name = a_name;
    }

    private string m_id;
    private string m_name;
  }

  public class LDMDefines
  {
    /// <summary>
    /// Given in minutes, so a timer period must scale it: 2 minutes is 120000 ms.
    /// </summary>
    public const int CHECK_SERVERSTATE_INTERVAL_IN_MINUTES = 2;
    // -------------------------------------------------------------------
    private LDMDefines() { }

    public class ResourceInfo
    {
      /// <summary>
      /// This is the identifier of the system module. 
      /// Must not be another module.
      /// </summary>
      public const string SystemResourceIdentifierLoader = "AtlasLoader";

      public const string SystemSatelliteAssemblyBaseNameLoader = "AtlasLoaderCltExport";

      public const string SystemResourceBaseNameLoader = "CALBEREL.Atlas.Loader.AtlasLoader";
      // -------------------------------------------------------------------
      private ResourceInfo() { }
    }
  }
}
