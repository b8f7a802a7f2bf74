using CALBEREL.Atlas.VDir;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary/>
	public enum CLTError : uint
	{
		/// <summary>
		// Summary:
		//     no error
		/// </summary>
		Success = 0,

		/// <summary>
		// Summary:
		//     unknown error
		/// </summary>
		Unknown = 2147500037, //0x80004005,

		/// <summary/>
		NotSupported = 2147746050,

		/// <summary/>
		InvalidParameter = 2147942487,
	}
}
