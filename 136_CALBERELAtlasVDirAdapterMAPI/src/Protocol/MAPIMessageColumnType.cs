namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
	// ////////////////////////////////////////////////////////////////////
	//
	//
	//eMAPIMessageColumnType

	/// <summary/>
	public enum MAPIMessageColumnType
	{
		/// <summary/>
		Interface = 0, 

		/// <summary/>
		Default = Interface,

		//
		// outlook 2013 column format specification

		/// <summary/>
		Pid
	};
}
