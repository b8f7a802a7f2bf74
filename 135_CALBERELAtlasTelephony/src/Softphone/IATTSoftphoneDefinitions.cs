using CALBEREL.Atlas.Model;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Central property infos for IATTSoftphone members, so change notifications can refer to these
	/// properties through the interface rather than through a concrete class.
	/// </summary>
	public static class IATTSoftphoneDefinitions
	{
		/// <summary>
		/// Property info for property <see cref="IATTSoftphone.IsSoftphoneOpen"/>.
		/// </summary>
		public static readonly ATPropertyInfo IsSoftphoneOpenProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.IsSoftphoneOpen);
		/// <summary>
		/// Property info for property <see cref="IATTSoftphone.IsSelectedSoftphoneType"/>.
		/// </summary>
		public static readonly ATPropertyInfo IsSelectedSoftphoneTypeProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.IsSelectedSoftphoneType);

		/// <summary>
		/// Property info for property <see cref="IATTSoftphone.CanHaveActiveSoftphoneCalls"/>.
		/// </summary>
		public static readonly ATPropertyInfo CanHaveActiveSoftphoneCallsProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.CanHaveActiveSoftphoneCalls);
		/// <summary>
		/// Property info for property <see cref="IATTSoftphone.ActiveLocalSoftphoneTypes"/>.
		/// </summary>
		public static readonly ATPropertyInfo ActiveLocalSoftphoneTypesProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.ActiveLocalSoftphoneTypes);
		/// <summary>
		/// Property info for property <see cref="IATTSoftphone.ActiveServerSoftphoneTypes"/>.
		/// </summary>
		public static readonly ATPropertyInfo ActiveServerSoftphoneTypesProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.ActiveServerSoftphoneTypes);
		/// <summary>
		/// Property info for property <see cref="IATTSoftphone.LocalSoftphoneTypes"/>.
		/// </summary>
		public static readonly ATPropertyInfo LocalSoftphoneTypesProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.LocalSoftphoneTypes);
		/// <summary>
		/// Property info for property <see cref="IATTSoftphone.IsLocalSoftphoneActive"/>.
		/// </summary>
		public static readonly ATPropertyInfo IsLocalSoftphoneActiveProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.IsLocalSoftphoneActive);
	}
}
