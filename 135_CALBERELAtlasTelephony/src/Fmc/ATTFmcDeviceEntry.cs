/*
 * Holds one device symbol with its display name, call number, follow-me flag and read-only-number
 * flag, serialized as a data contract. Its properties are set only by the constructors. Equality
 * compares all five values, while the hash uses only the name and number, so equal entries always
 * hash alike.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.Fmc {
	/// <summary>
	/// This is a unique description of a device symbol.  In order to distinguish between the various
	/// devices, it also includes a description, a phone number, and potentially a flag about call forwarding (for twinning us).
	/// </summary>
	[DataContract]
	public class ATTFmcDeviceEntry : ICloneable, IExtensibleDataObject, IEquatable<ATTFmcDeviceEntry> {
		[DataMember] public ATTDeviceSymbol Symbol { get; private set; }
		[DataMember] public string DisplayName { get; private set; }
		[DataMember] public string CallNumber { get; private set; }
		[DataMember] public bool FollowMe { get; private set; }
		[DataMember] public bool ReadOnlyCallNumber { get; private set; }
		public ATTFmcDeviceEntry ( ATTDeviceSymbol a_symbol, string a_displayName, string a_callNumber, bool a_followMe, bool a_readOnlyCallNumber )
		{
			Symbol = a_symbol;
			DisplayName = a_displayName;
			CallNumber = a_callNumber;
			FollowMe = a_followMe;
			ReadOnlyCallNumber = a_readOnlyCallNumber;
		}
		/// <summary>
		/// Builds an entry with the same five values as a_entry; Clone relies on it.
		/// </summary>
		public ATTFmcDeviceEntry ( ATTFmcDeviceEntry a_entry ) {
			Symbol = a_entry.Symbol;
			FollowMe = a_entry.FollowMe;
			ReadOnlyCallNumber = a_entry.ReadOnlyCallNumber;
			DisplayName = a_entry.DisplayName;
			CallNumber = a_entry.CallNumber;
		}
		#region IEquatable Implementation ================================================================
		public override bool Equals( Object a_other ) { return Equals( a_other as ATTFmcDeviceEntry ); }
		/// <summary>
		/// The hash reads a subset of the fields Equals compares, which keeps equal entries hashing
		/// equal; entries differing only in Symbol or the flags share a hash.
		/// </summary>
		public override int GetHashCode() { return ATCSServices.CombineHashCodes( DisplayName, CallNumber ); }
		public bool Equals( ATTFmcDeviceEntry a_other ) {
			// The object casts compare references and avoid the overloaded operators, which call
			// back into Equals.
			if ( (object) a_other == this ) { return true; }
			if ( (object) a_other == null ) { return false; }
			// Static string.Equals treats two null names or numbers as equal instead of throwing.
			return ( (Symbol == a_other.Symbol) && (FollowMe == a_other.FollowMe) && (ReadOnlyCallNumber == a_other.ReadOnlyCallNumber) && string.Equals( DisplayName, a_other.DisplayName ) && string.Equals( CallNumber, a_other.CallNumber ) );
		}
		public static bool operator==(ATTFmcDeviceEntry a, ATTFmcDeviceEntry b) {
			// Two nulls are equal here; exactly one null is unequal.
			if ((object)a == (object)b) { return true; }
			if ((object)a == null || (object)b == null) { return false; }
			return a.Equals( b );
		}
		public static bool operator!=(ATTFmcDeviceEntry a, ATTFmcDeviceEntry b) {
			if ((object)a == (object)b) { return false; }
			if ((object)a == null || (object)b == null) { return true; }
			return !a.Equals( b );
		}
		#endregion
		#region IClonable Implementation =================================================================
		public object Clone() { return new ATTFmcDeviceEntry( this ); }
		#endregion
		#region IExtensibleDataObject Implementation ======================================================
		/// <summary>
		/// Keeps members unknown to this contract so a deserialize-then-serialize round trip
		/// preserves them.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
		#endregion
	}
}
