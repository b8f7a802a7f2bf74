/*
 * Declares a factory that lists the adapter types available for a product, with a variant that
 * also takes a logger, and builds adapter configurations and adapters from a type string and a
 * virtual directory.
 */
using System;
using System.Collections;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public interface IVDAdapterFactory
    {
        ArrayList GetAdapterTypesEx(ATProductCALBEREL a_product, Atlas.Log.IATLog a_logger);
        ArrayList GetAdapterTypes(ATProductCALBEREL a_product);
        VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vdir);
        VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vdir, Object a_serial);
        VDAdapterBase CreateAdapter(string a_type, IVDVirtualDirectory a_vdir);
    }
}
