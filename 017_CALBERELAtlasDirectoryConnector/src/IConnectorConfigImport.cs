
/*
 * Contract that yields configuration shuttles and re-marks unsupported items from one guid to
 * another.
 */
namespace CALBEREL.Atlas.DirectoryConnector
{
	public interface IConnectorConfigImport
	{
		DCConfigShuttle GetNextConfiguration
		{
			get;
		}

		bool MarkAllNotSupportedItems(ATGuid a_markingGuid,ATGuid a_newGuid);
	}
}
