namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
	// ////////////////////////////////////////////////////////////////////////
	//
	//
	// defines a task which should be executed
	//
	/// <summary/>
	public enum MAPIMailboxTaskType
	{
		/// <summary/>
		Unknown,
		/// <summary/>
		CancelIndex,
		/// <summary/>
		QueryMapiState
	};

	/// <summary/>
	public enum MAPIMailboxTaskResult
	{
		/// <summary/>
		Success,
		/// <summary/>
		Unknown,
		/// <summary/>
		InvalidState,
		/// <summary/>
		InvalidTask,
		/// <summary/>
		Failure
	};
}
