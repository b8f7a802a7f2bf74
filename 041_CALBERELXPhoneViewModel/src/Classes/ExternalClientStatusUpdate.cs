/*
 * Flag enum whose members are 0, 1 and 2, so both combine to 3.
 */
using System;

namespace CALBEREL.XPhone.ViewModel.Classes
{
	[Flags]
	public enum ExternalClientStatusUpdate
	{
		Unknown = 0,
		BusylightTelephony,
		BusylightPresence,
	}
}
