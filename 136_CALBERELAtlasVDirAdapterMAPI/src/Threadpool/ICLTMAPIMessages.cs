namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Threadpool
{
    // ////////////////////////////////////////////////////////////////////
    //
    //
    //
    //interface ICLTMAPIMessages

    /// <summary/>
    public interface ICLTMAPIMessages
    {
        // Summary:
		//     query if messages are still available or if message buffer is empty
		//
		// Returns:
		//     true if no more messages are available, and no more messages will be
		//     fetched since partial result set is dispatched
		bool IsClosed();

		// Summary:
		//     retrive next query record set from message warehouse. returns null if the
		//     buffer is empty and the set is closed
		IMAPIQuery Next();

		// Summary:
		//     retrive next query record message from message warehouse. returns null if the
		//     buffer is empty and the set is closed
		object NextMessage();

    } // end of interface ICLTMAPIMessages
}
