/*
 * Read-write contract describing which connector owns an object, its deletion marking and run, and
 * whether non-connector objects are included.
 */
namespace CALBEREL.Atlas.DirectoryConnector
{
	public interface IDCObjectInfo
	{
        string ConnectorName
        {
            set;
            get;
        }

		/// <summary>
		/// guid as string
		/// </summary>
		string ConnectorGuid
		{
			set;
			get;
		}

		bool MarkedForDeletion
		{
			set;
			get;
		}

		bool ContainsNonConnectorObjects
		{
			set;
			get;
		}

		int DeletionRun
		{
			set;
			get;
		}
	}
}
