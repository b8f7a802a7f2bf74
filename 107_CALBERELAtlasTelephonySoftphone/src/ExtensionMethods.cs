using System.Linq;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    /// <summary>
    /// Helper extension methods
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// The passed states have to are present 
        /// </summary>
        /// <param name="a_this">from this value</param>
        /// <param name="a_states">test on this states</param>
        /// <returns><i>true</i> any of the parameters is presend, otherwise <i>false</i></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAnyState(this HidButtonState? a_this, params HidButtonState[] a_states)
        {
            // A null value never matches any state.
            if (!a_this.HasValue) return false;
            // An empty list means no state is required to match, and the result is false rather
            // than true.
            if (a_states.Length == 0) return false;

            var states = HidButtonState.Empty;
            // Only the bits of each requested state that fall inside Mask_State are combined, so a
            // requested flag outside the mask can never match. The tested value itself is not
            // masked.
            a_states.ToList().ForEach(x => states |= (HidButtonState.Mask_State & x));
            // True when at least one combined bit is set in the value, not when all of them are.
            return (a_this.Value & states) != 0;
        }
        /// <summary>
        /// The passed states have to are present 
        /// </summary>
        /// <param name="a_this">from this value</param>
        /// <param name="a_states">test on this states</param>
        /// <returns><i>true</i> any of the parameters is presend, otherwise <i>false</i></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAnyState(this HidButtonState a_this, params HidButtonState[] a_states)
        {
            if (a_states.Length == 0) return false;

            var states = HidButtonState.Empty;
            // Same masking as the nullable overload, so both give the same result for a present
            // value.
            a_states.ToList().ForEach(x => states |= (HidButtonState.Mask_State & x));
            return (a_this & states) != 0;
        }

        /// <summary>
        /// The passed lamps has to be present
        /// </summary>
        /// <param name="a_this">from this value</param>
        /// <param name="a_lamps">test on this lampd</param>
        /// <returns><i>true</i> any of the parameters is presend, otherwise <i>false</i></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAnyLamp(this HidButtonLamp? a_this, params HidButtonLamp[] a_lamps)
        {
            if (!a_this.HasValue) return false;
            if (a_lamps.Length == 0) return false;

            var lamps = HidButtonLamp.Empty;
            // Lamps are combined without any mask, so every bit of each requested lamp takes part
            // in the test.
            a_lamps.ToList().ForEach(x => lamps |= x);
            // True if the value shares at least one bit with any requested lamp.
            return (a_this.Value & lamps) != 0;
        }

        /// <summary>
        /// The passed lamps has to be present
        /// </summary>
        /// <param name="a_this">from this value</param>
        /// <param name="a_lamps">test on this lampd</param>
        /// <returns><i>true</i> any of the parameters is presend, otherwise <i>false</i></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAnyLamp(this HidButtonLamp a_this, params HidButtonLamp[] a_lamps)
        {
            if (a_lamps.Length == 0) return false;

            var lamps = HidButtonLamp.Empty;
            a_lamps.ToList().ForEach(x => lamps |= x);
            return (a_this & lamps) != 0;
        }

        /// <summary>
        /// The passed states have to are present 
        /// </summary>
        /// <param name="a_this">from this value</param>
        /// <param name="a_states">test on this states</param>
        /// <returns><i>true</i> any of the parameters is presend, otherwise <i>false</i></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAnyState(this HidCallState? a_this, params HidCallState[] a_states)
        {
            if (!a_this.HasValue) return false;
            if (a_states.Length == 0) return false;

            // Call states are compared for exact equality, not as bits, so a value only matches a
            // listed state that is identical to it.
            return a_states.Any(x => x == a_this.Value);
        }
        /// <summary>
        /// The passed states have to are present 
        /// </summary>
        /// <param name="a_this">from this value</param>
        /// <param name="a_states">test on this states</param>
        /// <returns><i>true</i> any of the parameters is presend, otherwise <i>false</i></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasAnyState(this HidCallState a_this, params HidCallState[] a_states)
        {
            if (a_states.Length == 0) return false;

            return a_states.Any(x => x == a_this);
        }

    }//class
}//ns
