/*
 * Writes one sample entry through ATTCltRoot.Log at each of the error, warning, trace and assert
 * levels, passing both plain text and exceptions.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;



namespace CALBEREL.Atlas.Telephony.Test
{
	public static class Test
	{
		public static void Logging()
		{
			ATTCltRoot.Log.ERROR("Error Test");
			ATTCltRoot.Log.ERROR(new ApplicationException("Error Exception"));
			// The format string holds two placeholders, and the list passes two values: a string
			// and an exception.
			ATTCltRoot.Log.WARNING("Warning {0} {1}", new List<object> { "Exception", new ApplicationException("Exception") });
			ATTCltRoot.Log.TRACE("Trace");
			ATTCltRoot.Log.ASSERT(new ApplicationException("Assert Exception"));
			ATTCltRoot.Log.ASSERT("Assert Text", null, false);
		}
	}
}
