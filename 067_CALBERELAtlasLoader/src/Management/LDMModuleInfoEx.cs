using System;

namespace CALBEREL.Atlas.Loader.Management
{
  /// <remarks>
  /// <para>
  /// This is the information for a loader manager module.
  /// </para>
  /// <para>
  /// Only used on derived Loader.AtlasLoaderContainer objects.
  /// </para>
  /// <para>
  /// This is the proxy for the loader manager.
  /// Over this object information can be accessed.
  /// </para>
  /// </remarks>
  [Serializable]
  public class LDMModuleInfoEx
  {
    /// <summary>
    /// Unknown is 0 and therefore the default value.
    /// </summary>
    public enum ModuleStateInfoExFormat
    {
      /// <summary>
      /// Error from module creation.
      /// </summary>
      Unknown,
      /// <summary>
      /// Information about possible warnings and errors. Flat string.
      /// </summary>
      StringFlat,
      /// <summary>
      /// Information about possible warnings and errors. Multiline-String.
      /// </summary>
      StringMultiline
    }

    /// <summary>
    /// a_stateinfoEx is stored untyped; StateInfoExFormat tells a reader how to interpret it.
    /// Because the class is Serializable, this object must be serializable too, or sending it
    /// through remoting fails.
    /// </summary>
    public LDMModuleInfoEx(string a_guid, object a_stateinfoEx, ModuleStateInfoExFormat a_stateinfoExFormat)
    {
      m_guid                = a_guid;
      m_stateinfoEx         = a_stateinfoEx;
      m_stateinfoExFormat   = a_stateinfoExFormat;
    }

    public string Guid              { get { return m_guid; } }          
    /// <summary>
    /// Only used on derived Loader.AtlasLoaderContainer objects.
    /// </summary>
    public object StateInfoEx       { get { return m_stateinfoEx; } }
    /// <summary>
    /// Only used on derived Loader.AtlasLoaderContainer objects.
    /// </summary>
    public ModuleStateInfoExFormat StateInfoExFormat { get { return m_stateinfoExFormat; } }

    private string m_guid;
    // -- Fehler bei Modulerzeugung
    private object m_stateinfoEx;
    // -- Format des extended StateInfo
    private ModuleStateInfoExFormat m_stateinfoExFormat;
  }
}
