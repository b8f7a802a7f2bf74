/*
 * Declares what an owner of regular expression lists must provide, plus enums for expression
 * kinds, script kinds and flags.
 */
using System;
using System.Collections.Immutable;

using CSScriptLibrary;

namespace CALBEREL.Atlas.Telephony.DialParam {
	internal interface IATTDPRegExpListOwner {
		bool IsTemplate { get; }
		bool IsReadonly { get; }

		ATTDPConfig Root { get; }

		string Context { get; }

		void SetDirty(bool a_dirty);
	}

	public enum ATTDPRegExpType {
		Unknown,
		TieLineMatch,
		ExtToInt,
		IntToExt,
		PhoneToDisplay,
		DisplayToDialable,
		LineToDisplay,
		DisplayToDisplay,
		DisplayToHashCode,
		DisplayToSearch
	}

	public enum ATTDPRegExpScriptType {
		Unknown,
		RegExp,
		Script,
		ScriptKey,
	}

	[Flags]
	public enum ATTDPRegExpFlags {
		/// <summary>
		/// Empty is the only flag defined, so any nonzero value has no named meaning.
		/// </summary>
		Empty = 0
	}
}
