/*
 * Defines a serializable list of presence appointment statuses and the status entry itself. The
 * list is an ArrayList looked up by status id string through its indexer. Each entry holds flags,
 * an icon id, an index, a trimmed name and an id that its property never sets to null. Both types
 * keep unknown serialized members in ExtensionData.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.Template {
	[KnownType(typeof (CFGTemplatePresenceAppointmentStatus))]
	[CollectionDataContract]
	public class CFGTemplatePresenceAppointmentStatusList : ArrayList, IExtensibleDataObject {
		/// <summary>
		/// Indexer
		/// </summary>
		/// <param name="statusGuid">statusID</param>
		/// <returns>status entry</returns>
		public CFGTemplatePresenceAppointmentStatus this[string statusGuid] {
			// Returns the first entry whose StatusGuid equals the key by ordinal, case-sensitive
			// comparison, or null when none does; the foreach casts each element, so an element of
			// another type throws when it is reached.
			get {
				foreach (CFGTemplatePresenceAppointmentStatus status in this) {
					if (status.StatusGuid.Equals(statusGuid)) {
						return status;
					}
				}
				return null;
			}
			// Replaces only the first matching entry and skips elements of other types; with no
			// match the list stays unchanged and nothing is added.
			set {
				for (int i = 0; i < this.Count; i++) {
					CFGTemplatePresenceAppointmentStatus status = base[i] as CFGTemplatePresenceAppointmentStatus;
					if (status != null) {
						if (status.StatusGuid.Equals(statusGuid)) {
							base[i] = value;
							return;
						}
					}
				}
			}
		}

		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		#endregion
	}

	[DataContract]
	public class CFGTemplatePresenceAppointmentStatus : IExtensibleDataObject {
		[DataMember]
		private string name;

		[DataMember]
		private string statusGuid;

		public CFGTemplatePresenceAppointmentStatus(bool active, bool allowChange, bool isAway, bool isBooked, bool isDefaultSignedOff, bool isDefaultSignedOn, byte iconId, int index, string name, string statusGuid, bool isBusy) {
			Active = active;
			AllowChange = allowChange;
			IsAway = isAway;
			IsBooked = isBooked;
			IsDefaultSignedOff = isDefaultSignedOff;
			IsDefaultSignedOn = isDefaultSignedOn;
			IconId = iconId;
			Index = index;
			this.Name = name;
			this.StatusGuid = statusGuid;
			IsBusy = isBusy;
		}

		[DataMember]
		public bool Active { get; set; }

		[DataMember]
		public bool AllowChange { get; set; }

		[DataMember]
		public byte IconId { get; set; }

		[DataMember]
		public int Index { get; set; }

		[DataMember]
		public bool IsAway { get; set; }

		[DataMember]
		public bool IsBusy { get; set; }

		[DataMember]
		public bool IsBooked { get; set; }

		[DataMember]
		public bool IsDefaultSignedOff { get; set; }

		[DataMember]
		public bool IsDefaultSignedOn { get; set; }

		public string Name {
			get {
				return name;
			}
			set {
				// Null becomes an empty string and other values are trimmed, so "  Away " is
				// stored as "Away".
				if (value == null) {
					name = "";

					return;
				}

				name = value.Trim();
			}
		}

		public string StatusGuid {
			get {
				return statusGuid;
			}
			set {
				// Non-null ids are stored untrimmed, so a lookup through the list indexer must
				// match them character for character.
				if (value == null) {
					statusGuid = ATGuid.EmptyGuid().ToString();

					return;
				}

				statusGuid = value;
			}
		}

		#region IExtensibleDataObject Members

		public ExtensionDataObject ExtensionData { get; set; }

		#endregion
	}
}
