using System;

namespace CALBEREL.Atlas.Loader.Management
{
  /// <summary>
  /// Summary description for LDMManagementServices.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This is the proxy for the loader manager.
  /// Over this object all module information and module management can be accessed.
  /// </para>
  /// <para>
  /// Use a concrete instance of a class derived from <see cref="LDMManagementServices"/>.
  /// </para>
  /// <para>
  /// The remoted object has the the name: AtlasLoader.LDMRemotingServices
  /// </para>
  /// <para>
  /// The address can be in the configuration file of AtlasLoaderCltExport and AtlasLoaderAdmin.
  /// </para>
  /// </remarks>
  /// <example>
  /// <code>
  ///   LDMManagementServices ls = new LDMManagementServices();
  ///   foreach (LDMModuleInfo info in ls.ModuleInfoArray)
  ///     Console.WriteLine(info.ID + "\t" + LDMModuleInfo.StateToString(info.State));
  /// </code>
  ///</example>
  public class LDMManagementServices
  {
    /// <summary>
    /// Every member of this base class throws NotImplementedException; only members a derived class
    /// overrides can be used.
    /// </summary>
    public LDMManagementServices()
    {}

    public virtual LDMModuleInfo[] ModuleInfoArray
    {
      get { throw new NotImplementedException("Please use spezialised class."); }
    }

    public virtual string AddModule(string a_modulePath, string a_unitName)
    {
      throw new NotImplementedException("Please use spezialised class.");
    }

    public virtual void RemoveModule(string a_moduleGUID)
    {
      throw new NotImplementedException("Please use spezialised class.");
    }

    public virtual void LoadModule(string a_moduleGUID)
    {
      throw new NotImplementedException("Please use spezialised class.");
    }

    /// <summary>
    /// Takes a unit name, as passed to AddModule and carried in LDMModuleInfo.UnitName, not a
    /// module GUID.
    /// </summary>
    public virtual void UnloadUnit(string a_unitName)
    {
      throw new NotImplementedException("Please use spezialised class.");
    }

    public virtual void StartModule(string a_moduleGUID)
    {
      throw new NotImplementedException("Please use spezialised class.");
    }

    public virtual void StopModule(string a_moduleGUID)
    {
      throw new NotImplementedException("Please use spezialised class.");
    }

    /// <summary>
    /// Looks a module up by its GUID, the same key the start, stop, load and remove calls take.
    /// </summary>
    public virtual LDMModuleInfo this[string a_moduleGUID]
    {
      get { throw new NotImplementedException("Please use spezialised class."); }
    }

    /// <summary>
    /// Use this method to get information about the internal state of a module.
    /// </summary>
    /// <returns>Only used on derived Loader.AtlasLoaderContainer objects.</returns>
    /// <remarks>
    /// This is the proxy for the loader manager.
    /// Over this object information can be accessed.
    /// </remarks>
    public virtual LDMModuleInfoEx ModuleInfoEx(string a_moduleGUID)
    {
      // Extended state is only supplied by derived loader container classes.
      throw new NotImplementedException("Please use spezialised class.");
    }
  }
}
