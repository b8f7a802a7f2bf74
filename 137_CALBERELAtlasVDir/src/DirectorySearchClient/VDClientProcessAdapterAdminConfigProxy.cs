/*
 * Presents one adapter through the admin interface while backed by a runtime admin object, a
 * stored configuration, or both. Each constructor sets only one source, and SetRuntimeAdapter can
 * add the runtime one later. Guid and VDirGuid fall back to the configuration when there is no
 * runtime adapter. GetAdapterConfig caches its result. Every other member forwards to the runtime
 * adapter and throws NullReferenceException while none is set.
 */
using System;
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.DirectorySearchClient
{
  public class VDClientProcessAdapterAdminConfigProxy : IVDAdapterAdmin, IVDClientProcessAdapter
  {
    private IVDAdapterAdmin _adapterAdmin;
    private IVDAdapterAdminConfig _adapterAdminConfig;

    public bool HasRuntimeAdapter => _adapterAdmin != null;
    public bool HasConfigAdapter => _adapterAdminConfig != null;
    public IVDAdapterAdminConfig ConfigAdapter => _adapterAdminConfig;
    public IVDAdapterAdmin RuntimeAdapter => _adapterAdmin;

    public VDClientProcessAdapterAdminConfigProxy(IVDAdapterAdmin a_decorated)
    {
      _adapterAdmin = a_decorated;
    }

    public VDClientProcessAdapterAdminConfigProxy(IVDAdapterAdminConfig a_decorated)
    {
      _adapterAdminConfig = a_decorated;
    }

    public void SetRuntimeAdapter(IVDAdapterAdmin a_adapterAdmin)
    {
      _adapterAdmin = a_adapterAdmin;
    }

    /// <summary>
    /// With a stored configuration it returns that one. Otherwise it asks the runtime adapter once
    /// and keeps the answer, so a later SetRuntimeAdapter does not refresh it.
    /// </summary>
    public IVDAdapterAdminConfig GetAdapterConfig()
    {
      if (_adapterAdminConfig != null)
      {
        return _adapterAdminConfig;
      }
      _adapterAdminConfig = _adapterAdmin.GetAdapterConfig();
      return _adapterAdminConfig;
    }

    public void Init(ATGuid a_vdirGuid, ATGuid a_adapterGuid)
    {
      _adapterAdmin.Init(a_vdirGuid, a_adapterGuid);
    }

    /// <summary>
    /// Prefers the runtime adapter. Without one the configuration must be present, or the read
    /// throws.
    /// </summary>
    public ATGuid Guid => _adapterAdmin == null ? _adapterAdminConfig.Guid : _adapterAdmin.Guid;

    public ATGuid VDirGuid => _adapterAdmin == null ? _adapterAdminConfig.VDirGuid : _adapterAdmin.VDirGuid;

    public string GetProxyType()
    {
      return _adapterAdmin.GetProxyType();
    }

    public string GetAdapterType()
    {
      return _adapterAdmin.GetAdapterType();
    }

    public VDAdapterState State => _adapterAdmin.State;

    public VDAdapterConfigErrorFlags ConfigErrorFlags => _adapterAdmin.ConfigErrorFlags;

    public string Name => _adapterAdmin.Name;

    public string DisplayName => _adapterAdmin.DisplayName;

    public string GetLastError()
    {
      return _adapterAdmin.GetLastError();
    }

    public void ResetLastError()
    {
      _adapterAdmin.ResetLastError();
    }

    public string GetAdapterConfigXml()
    {
      return _adapterAdmin.GetAdapterConfigXml();
    }

    public VDSearchStatistic GetSearchStatistic()
    {
      return _adapterAdmin.GetSearchStatistic();
    }

    public VDIndexInfo GetIndexInfo()
    {
      return _adapterAdmin.GetIndexInfo();
    }

    /// <summary>
    /// The runtime adapter must also implement IVDClientProcessAdapter, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public VDHealthStateResult CheckOperability()
    {
      return ((IVDClientProcessAdapter)_adapterAdmin).CheckOperability();
    }
  }
}
