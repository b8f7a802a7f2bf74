
/*
 * Queue contract: connectors are added with a display name but removed by guid.
 */
namespace CALBEREL.Atlas.DirectoryConnector
{
	public interface ISyncQueue
	{
		void Enqueue(IConnectorSyncQueued a_connector, string a_displayName);
		void Remove(ATGuid a_connectorId);
	}
}
