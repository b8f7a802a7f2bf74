namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// This class contains string constants of the index strategies that are supported within the MS Archievemanager.
	/// These constants are in sync with the type constants within the IIS typelibrary. For further information see
	/// IVDAdapterIndexExport.
	/// <seealso cref="CALBEREL.Atlas.VDir.Adapter.IVDAdapterIndexExport"/>
	/// <seealso cref="CALBEREL.Atlas.VDir.AD.VDADAdapter"/>
	/// </summary>
	public static class VDIndexStrategyType
	{
		/// <summary>No index strategy.</summary>
		public const string None							= @"None";
		
		/// <summary>Non-Media: This strategy causes a full rescan of all objects withing the AD</summary>
		public const string CyclicScan						= @"CyclicScan";
		
		/// <summary>Non-Media, private: special MS K3Flow strategy</summary>
		public const string CyclicScanForPrivateAddressbook	= @"CyclicScanForPrivateAddressbook";
		
		/// <summary>Media, deprecated: This strategy causes a full rescan of all objects within AD and the ArchievemManager.
		/// This strategy is deprecated due to performance reason. The external scanner 
		/// (VDirCmndr.exe) uses directly the DLL VDirLdapServer.dll. This Server handles an internal replication and speed up
		/// the performance.</summary>
		public const string CyclicScanWithReplication		= @"CyclicScanWithReplication";
		
		/// <summary>Media: This strategy causes the external scanner (VDirCmndr.exe)
		/// use directly the DLL VDirLdapServer.dll. This Server handles an internal replication and speed up
		/// the performance.</summary>
		public const string DeltaQueryUserIndependentReplication = @"DeltaQueryUserIndependentReplication";
	}
}
