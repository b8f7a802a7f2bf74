using System;
using System.Collections;
using CALBEREL.Atlas.Log;
using static CALBEREL.Atlas.VDir.Log;


namespace CALBEREL.Atlas.VDir.Adapter
{
	/// <summary>
	/// Provides a factory class, wich helps to create <see cref="VDAdapterBase"/> and <see cref="VDAdapterConfigBase"/> objects.
	/// </summary>
	public static class AdapterFactory
	{
		/// <summary>
		/// Returns a ArrayList, which contains all Types of <see cref="VDAdapterConfigBase"/> objects, which
		/// the VDir module provides for a atlas product.
		/// </summary>
		public static ArrayList GetAdapterTypes(ATProductCALBEREL a_product)
		{
			// With no adapter factory registered, an empty list is returned rather than null.
			IVDAdapterFactory af = VDirModeServices.GetAdapterFactory();
			if (af != null)
				return af.GetAdapterTypes(a_product);
			else
				return new ArrayList();
		}

		/// <summary>
		/// Returns a ArrayList, which contains all Types of <see cref="VDAdapterConfigBase"/> objects, which
		/// the VDir module provides for a atlas product.
		/// </summary>
		public static ArrayList GetAdapterTypesEx(ATProductCALBEREL a_product, IATLog a_logger)
		{
			// Logger verification.
			IATLog logger = ATLogVerifier.Verify(a_logger);

			IVDAdapterFactory af = VDirModeServices.GetAdapterFactory();
			if (af != null)
				return af.GetAdapterTypesEx(a_product, logger);
			else
				return new ArrayList();
		}


		/// <summary>
		/// Creates a <see cref="VDAdapterConfigBase"/> object based on the <see cref="VDAdapterConfigBase"/> type string.
		/// </summary>
		/// <param name="a_type">Type string of the <see cref="VDAdapterConfigBase"/> object to be created.</param>
		/// <param name="a_vd">Virtual directory object.</param>
		public static VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vd)
		{
			// Returns null when no adapter factory is registered, so callers must check for null.
			IVDAdapterFactory af = VDirModeServices.GetAdapterFactory();
			if (af != null)
				return af.CreateAdapterConfig(a_type, a_vd);
			else
				return null;
		}

		/// <summary>
		/// Creates a <see cref="VDAdapterConfigBase"/> object based on the <see cref="VDAdapterConfigBase"/> serial object.
		/// </summary>
		/// <param name="a_vd">Virtual directory object.</param>
		/// <param name="a_serial">Adapter serial object.</param>
		public static VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vd, VDAdapterSerial a_serial)
		{
			IVDAdapterFactory af = VDirModeServices.GetAdapterFactory();
			if (af != null)
				return af.CreateAdapterConfig(a_type, a_vd, (object)a_serial);
			else
				return null;
		}

		/// <summary>
		/// Creates a <see cref="VDAdapterBase"/> object based on the <see cref="VDAdapterBase"/> type string.
		/// </summary>
		/// <param name="a_type">Type string of the <see cref="VDAdapterBase"/> object to be created.</param>
		/// <param name="a_vd">Virtual directory object.</param>
		public static VDAdapterBase CreateAdapter(string a_type, IVDVirtualDirectory a_vd)
		{
			IVDAdapterFactory af = VDirModeServices.GetAdapterFactory();
			// Returns null when no adapter factory is registered, the same as the config creators.
			if (af != null)
				return af.CreateAdapter(a_type, a_vd);
			else
				return null;
		}
	}
}
