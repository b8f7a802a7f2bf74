using ProtoBuf;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    // ////////////////////////////////////////////////////////////////////////
    //
    //
    // defines a task which should be executed
    // the taks return a single value
    //
    /// <summary/>
    public enum MAPITaskMessageType
    {
		/// <summary/>
		Unknown = 0,

		/// <summary/>
		GetDefaultProfile,

		/// <summary/>
		ListProfiles
	} // end of enum MAPITaskMessageType
}
