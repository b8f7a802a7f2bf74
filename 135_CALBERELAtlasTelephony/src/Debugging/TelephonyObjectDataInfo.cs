/*
 * Defines the query and action options and the serializable records that the debug service
 * exchanges for debug objects and log entries.
 */
using System;

using CSScriptLibrary;

namespace CALBEREL.Atlas.Telephony.Debugging {
	[Flags]
	public enum DebugObjectQueryFlags {
		Empty = 0,
		All = 0x01, // all items else only objects with busy timeout
		ChildsSrv2Clt = 0x02,
		ChildsClt2Srv = 0x04,
		Unused_08 = 0x08,
		SourceAND = 0x10, // "+" separated list of items
		SourceNOT = 0x20
	}

	public enum DebugObjectActionType {
		SetDebugTrace = 1,
	}

	[Serializable]
	public struct IntDebugObjectData {
		public long ID;
		public string source;
		public string name;
		public string info;
		public Flags flags;
		public ATGuid adminObjectGuid;

		[Flags]
		public enum Flags {
			Empty = 0,
			Unused_01 = 0x01,
			Unused_02 = 0x02,
			Unused_04 = 0x04,
			Unused_08 = 0x08,

			/// <summary>
			/// DebugTraceMask covers the four low bits, so flags &amp; DebugTraceMask isolates the
			/// trace bits; for example 0x05 &amp; 0x0F gives 0x05, while Empty gives 0.
			/// </summary>
			DebugTraceMask = 0x0F,
		}
	}

	[Serializable]
	public struct IntDebugLogData {
		public DateTime time;
		public string category;
		public string source;
		public int level;
		public int type;
		public string message;
		public string description;
	}
}
