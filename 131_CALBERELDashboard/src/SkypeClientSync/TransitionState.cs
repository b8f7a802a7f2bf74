using System;

namespace CALBEREL.Dashboard.SkypeClientSync
{
	/// <summary>Contains all transition state information.</summary>
	public class TransitionState
	{
		/// <summary>
		/// A new instance starts with both states at None and is not idle, so HasNoContent returns
		/// true until something is set.
		/// </summary>
		public TransitionState() 
		{
			PresenceTS = PresenceTransitionState.None;
			PhoneTS = PhoneTransitionState.None;
		}
		
		/// <summary>Initializes a new instance of the <see cref="TransitionState"/> class.</summary>
		/// <param name="a_presenceTransitionState">State of the presence transition.</param>
		/// <param name="a_phoneTransitionState">State of the phone transition.</param>
		public TransitionState(PresenceTransitionState a_presenceTransitionState, PhoneTransitionState a_phoneTransitionState) {
			PresenceTS = a_presenceTransitionState;
			PhoneTS = a_phoneTransitionState;
			// This constructor sets IsIdleState to false explicitly; the parameterless constructor
			// leaves it at the default, which is also false.
			IsIdleState = false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the transition state is idle.
		/// </summary>
		/// <value><c>true</c> if this instance is idle state; otherwise, <c>false</c>.</value>
		public bool IsIdleState { get; set; }

		/// <summary>Gets or sets the state of the presence transition.</summary>
		/// <value>The state of the presence transition.</value>
		public PresenceTransitionState PresenceTS { get; set; }
		/// <summary>Gets or sets the state of the phone transition.</summary>
		/// <value>The state of the phone transition.</value>
		public PhoneTransitionState PhoneTS { get; set; }

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object" /> is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="T:System.Object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			TransitionState tso = obj as TransitionState;
			// IsIdleState is left out of the comparison, so an idle and a non-idle instance with
			// the same presence and phone states count as equal.
			return tso != null &&  this.PresenceTS == tso.PresenceTS && this.PhoneTS == tso.PhoneTS; 
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode() {
			// The hash uses the same two fields as Equals and skips IsIdleState, so equal
			// instances always get equal hash codes.
			return (unchecked(536950967 * -1521134295) + PresenceTS.GetHashCode()) * -1521134295 + PhoneTS.GetHashCode();
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return string.Format("(PresenceTransitionState: {0}, PhoneTransitionState: {1})", this.PresenceTS, this.PhoneTS);
		}

		/// <summary>
		/// Determines whether this instance has no content, i.e. presence and phone states are <see cref="PresenceTransitionState.None"/> and <see cref="PhoneTransitionState.None"/> and the state is not idle.
		/// </summary>
		/// <returns>
		///   <c>true</c> if [has no content]; otherwise, <c>false</c>.
		/// </returns>
		public bool HasNoContent() {
			// An idle instance never counts as having no content, even when both states are None.
			return this.PresenceTS == PresenceTransitionState.None && this.PhoneTS == PhoneTransitionState.None 
				&& !IsIdleState;
		}






	}
}
