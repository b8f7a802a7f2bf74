namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// Admin interface of the client MAPI adapters (CLTMAPI, CLTMAPICONTACTS).
	/// </summary>
	public interface IVDAdapterAdminCLTMAPI : IVDAdapterAdmin
	{
	}
}
