/*
 * Serializable data-contract records for calls offered for pickup: a single call entry and a
 * container holding a list of them. Both deep-clone: the container clones each entry, and each
 * entry clones its partner number. Both carry extension data, so unknown members survive a
 * serialization round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.UserService {
	[DataContract]
	public class USMDataPickupCall : IExtensibleDataObject, ICloneable {

		[DataMember]
		public DateTime TimeStarted { get; set; }

		[DataMember]
		public ATGuid LineOwner { get; set; }

		[DataMember]
		public ATGuid LineGuid { get; set; }

		[DataMember]
		public ATGuid VirtualLineGuid { get; set; }

		[DataMember]
		public ATGuid CallGuid { get; set; }

		[DataMember]
		public ATTCallNumber PartnerNumber { get; set; }

		[DataMember]
		public string PartnerDisplayNumber { get; set; }

		[DataMember]
		public string PartnerName { get; set; }

		/// <summary>
		/// Not marked as a data member, so the serializer neither writes nor reads it, but Clone
		/// still copies it.
		/// </summary>
		public enumCallStateFlags CallFlags { get; set; }

		public ExtensionDataObject ExtensionData { get; set; }

		public USMDataPickupCall Clone() {
			// MemberwiseClone copies every field, then the partner number is replaced with its own
			// clone so the copy does not share that object.
			USMDataPickupCall ret = (USMDataPickupCall) MemberwiseClone();
			if (PartnerNumber != null)
				ret.PartnerNumber = PartnerNumber.Clone(false);
			return ret;
		}

		object ICloneable.Clone() {
			return Clone();
		}

		public override string ToString() {
			// TimeStarted shows only the short time without the date, and the flags are printed in
			// hex.
			return string.Format("USMDataPickupCall: Guid: {0} PartnerNumber: {1}/{2} PartnerName: {3} TimeStarted: {4} Flags: 0x{5:X}", CallGuid, PartnerNumber, PartnerDisplayNumber, PartnerName, TimeStarted.ToShortTimeString(), CallFlags);
		}

	}

	[DataContract]
	public class USMDataPickupCalls : IExtensibleDataObject, ICloneable {

		[DataMember]
		public List<USMDataPickupCall> Calls { get; private set; }

		public USMDataPickupCalls() {
			Calls = new List<USMDataPickupCall>();
		}

		public USMDataPickupCalls Clone() {
			USMDataPickupCalls ret = (USMDataPickupCalls) MemberwiseClone();
			// A new list is needed because MemberwiseClone would leave both instances sharing the
			// same list.
			ret.Calls = new List<USMDataPickupCall>();
			Calls.ForEach(x => ret.Calls.Add(x.Clone()));
			return ret;
		}

		object ICloneable.Clone() {
			return Clone();
		}

		public override string ToString() {
			// Treats a null list the same as an empty one.
			if (Calls == null || Calls.Count == 0)
				return "USMDataPickupCalls: None";
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("USMDataPickupCalls: ");
			foreach (USMDataPickupCall call in Calls) {
				builder.Append(call);
				builder.Append("  |  ");
			}
			return builder.ToString();
		}

		public ExtensionDataObject ExtensionData { get; set; }
	}
}
