/*
 * Immutable HID phone state made of three flags, compared and hashed by value so separately built
 * states with the same flags count as equal.
 */
using System;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// HID Phone state
	/// </summary>
	public sealed class ATTHIDPhoneState : IEquatable<ATTHIDPhoneState>
	{
		/// <summary>
		/// Closed, Paused, PausedDefault
		/// </summary>
		public static readonly ATTHIDPhoneState Closed = new ATTHIDPhoneState(false, false, false);
		
		public ATTHIDPhoneState(bool a_open, bool a_paused, bool a_pausedDefault)
		{
			IsOpen = a_open;
			IsPaused = a_paused;
			IsPausedDefault = a_pausedDefault;
		}
		
		public bool IsOpen { get; }
		
		public bool IsPaused { get; }
		
		public bool IsPausedDefault { get; }

		/// <summary>
		/// Any object that is not an ATTHIDPhoneState turns into null through the cast and so
		/// compares unequal.
		/// </summary>
		public override bool Equals(Object obj) { return Equals(obj as ATTHIDPhoneState); }
		
		public bool Equals(ATTHIDPhoneState a_other)
		{
			if (Object.ReferenceEquals(this, a_other))
				return true;
			if (a_other == null)
				return false;
			// All three flags must match; for example, a new (false, false, false) instance equals
			// Closed.
			return (a_other.IsOpen == IsOpen && a_other.IsPaused == IsPaused && a_other.IsPausedDefault == IsPausedDefault);
		}
		
		public override int GetHashCode()
		{
			// Hashes the same three flags Equals compares, so equal states get equal hash codes.
			return ATCSServices.CombineHashCodes(IsOpen.GetHashCode(), IsPaused.GetHashCode(), IsPausedDefault.GetHashCode());
		}
	}
}
