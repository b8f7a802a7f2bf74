/*
 * Holds a single serializable flag that marks a contact as blocked. Equality, hashing and cloning
 * are all based on that flag alone.
 */
using System;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.UserService {
	[DataContract]
	public class USMDataRoleAndRights : IEquatable<USMDataRoleAndRights>, IExtensibleDataObject, ICloneable {
		[DataMember]
		public bool IsBlockedContact { get; private set; }

		/// <summary>
		/// The parameterless constructor defaults to not blocked.
		/// </summary>
		public USMDataRoleAndRights() : this(false) {
		}

		public USMDataRoleAndRights(bool a_isBlockedContact) {
			this.IsBlockedContact = a_isBlockedContact;
		}

		public bool Equals(USMDataRoleAndRights a_other) {
			if (a_other == null)
				return false;

			if (ReferenceEquals(this, a_other))
				return true;

			return this.IsBlockedContact == a_other.IsBlockedContact;
		}

		public override bool Equals(object a_obj) {
			if (a_obj == null)
				return false;

			if (ReferenceEquals(this, a_obj))
				return true;

			// Requires the exact same runtime type, so an instance of a derived type never equals
			// a base instance.
			if (a_obj.GetType() != GetType())
				return false;

			return Equals((USMDataRoleAndRights)a_obj);
		}

		public override int GetHashCode() {
			return this.IsBlockedContact.GetHashCode();
		}

		object ICloneable.Clone() {
			return Clone();
		}

		/// <summary>
		/// A shallow copy is enough because the only data member is a bool.
		/// </summary>
		public USMDataRoleAndRights Clone() {
			return (USMDataRoleAndRights)this.MemberwiseClone();
		}

		public ExtensionDataObject ExtensionData { get; set; }

		public override string ToString() {
			return $"USMDataRoleAndRights: blocked: {IsBlockedContact}";
		}
	}
}
