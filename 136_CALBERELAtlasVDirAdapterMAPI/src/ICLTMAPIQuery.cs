using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary/>
	public interface ICLTMAPIQuery : IMAPIQuery
	{
		// Summary:
		//     the message id which will be the return for that query
		int MessageId
		{
			// Read-only: implementations supply the id and callers cannot change it.
			get;
		}

		//     timestamp when the query was posted
		long MessageTimestamp
		{
			get;
		}
	};
}
