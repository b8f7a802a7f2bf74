/*
 * Enumerates Outlook bitness and lists Outlook versions as major.minor strings.
 */
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi
{
	enum OutlookBitnesses
	{
		x86 = 0,
		x64 = 1,
	}

	public static class OutlookVersions
	{
		public const String V2010 = "14.0";
		public const String V2013 = "15.0";
		public const String V2016 = "16.0";
	}
}
