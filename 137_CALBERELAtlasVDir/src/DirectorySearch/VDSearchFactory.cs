using System;
using System.ComponentModel.Composition;
using CALBEREL.Atlas.VDir.Contacts;
using Unity;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  //##################################################################
  /// <summary>
  ///   VDirSearch factory.</summary>
  [Export(typeof(IVDCFactory))]
  [ExportMetadata("Provider", VDCProvider.VDir)]
  [ExportMetadata("Priority", 100)]
  public class VDSearchFactory: IVDCFactory, IVDCFactoryInfo
  //##################################################################
  {
    #region interface IVDCFactory
    /// <summary>
    ///   Create a new search instance.</summary>
    /// <remarks>
    ///   The semantics of the provide parameter is defined by the provider.</remarks>
    public IVDCSearch CreateSearch(VDCConfig a_config, IUnityContainer a_unity)
    {
      // The exception message is passed as the parameter name because of this overload.
      if (a_config == null)
        throw new ArgumentNullException("Parameter 'VDCConfig' is null");
      if (a_unity == null)
        throw new ArgumentNullException("Parameter 'IUnityContainer' is null");

      // Only VDir configurations are accepted; any other provider is rejected before a client is
      // built.
      if (a_config.Provider != VDCProvider.VDir)
        throw new ArgumentException(string.Format("Configuration for provider '{0}' expected. Configuration for provider '{1}' was passed.", Provider, a_config.Provider));

      var search = new VDSSearchClient(a_config, a_unity);
      return search;
    }

    /// <summary>
    ///   Create a new instance for editing.</summary>
    /// <remarks>
    ///   The semantics of the provide parameter is defined by the provider.</remarks>
    public IVDCEdit CreateEdit(VDCConfig a_config, IUnityContainer a_unity)
    {
      // Editing is not provided by this factory; callers must be ready for null.
      return null;
    }
    #endregion

    #region interface IVDCFactoryInfo
    /// <summary>
    ///   Specifiy the provider name</summary>
    public VDCProvider Provider
    {
      get { return VDCProvider.VDir; }
    }

    /// <summary>
    ///   Specifiy the priority</summary>
    public int Priority
    {
      // Must agree with the "Priority" export metadata, which MEF reads without creating the
      // instance.
      get { return 100; }
    }
    #endregion
  }
}
