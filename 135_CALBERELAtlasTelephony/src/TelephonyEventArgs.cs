/*
 * Event-argument types for line, call, added-call and agent notifications. Each is filled once by
 * an internal constructor and exposes getter-only values, except HideEvents on the two call types,
 * which a handler can set. The line and call types work out which flag bits changed by XOR of the
 * old and new values. Their CreateSnapshot methods describe an existing line or call as if it had
 * just changed from an unknown state. ToString formats the values through ATTCltRoot.EnumToString.
 */
using System;

namespace CALBEREL.Atlas.Telephony {
  public class ATTClientLineEventArgs : EventArgs {
    /// <summary>
    /// Every state, change and feature value is set to the unknown or empty member.
    /// </summary>
    internal ATTClientLineEventArgs( IATTLine a_line ) : this( a_line, enumLineStates.LS_UNKNOWN, enumLineStates.LS_UNKNOWN, enumLineChange.LC_EMPTY, enumFeatures.FEATURE_UNKNOWN, false ) { }
    /// <summary>
    /// Splits each raw line state into a state part (LS_MASK) and a flag part (LSA_MASK). When no
    /// old state is given it defaults to the new one, so ChangedStateFlags comes out as 0.
    /// </summary>
    internal ATTClientLineEventArgs( IATTLine a_line, enumLineStates a_nNewState, enumLineStates? a_nOldState = null, enumLineChange a_nLineChange = enumLineChange.LC_EMPTY, enumFeatures a_nChangedFeatures = enumFeatures.FEATURE_UNKNOWN, bool a_closed = false, ATTPhoneEventArgs a_phoneState = null ) {
      Line = a_line;
      Change = a_nLineChange;
      if( !a_nOldState.HasValue ) a_nOldState = a_nNewState;
      NewState = a_nNewState & enumLineStates.LS_MASK;
      OldState = a_nOldState.Value & enumLineStates.LS_MASK;
      NewStateFlags = a_nNewState & enumLineStates.LSA_MASK;
      OldStateFlags = a_nOldState.Value & enumLineStates.LSA_MASK;
      ChangedFeatures = a_nChangedFeatures;
      IsClosed = a_closed;
      // Bits set in exactly one of the two values; old 0b0110 and new 0b0011 give 0b0101.
      ChangedStateFlags = NewStateFlags ^ OldStateFlags;
      PhoneState = a_phoneState;
    }

    /// <summary>
    /// Reports the line's current Flags as the new state against LS_UNKNOWN, with fixed cast values
    /// for change and features; (enumLineChange)(-1) has every bit set.
    /// </summary>
    public static ATTClientLineEventArgs CreateSnapshot( IATTLine a_line ) {
      if( a_line == null ) throw new ArgumentNullException( nameof( a_line ) );
      return new ATTClientLineEventArgs(
        a_line,
        a_line.Flags,
        enumLineStates.LS_UNKNOWN,
        (enumLineChange)( -1 ),
        (enumFeatures)0x0F0F0FF0,
        false
      );
    }

    public IATTLine Line { get; private set; }
    public enumLineChange Change { get; private set; }
    public enumLineStates NewState { get; private set; }
    public enumLineStates NewStateFlags { get; private set; }
    public enumLineStates ChangedStateFlags { get; private set; }
    public enumLineStates OldState { get; private set; }
    public enumLineStates OldStateFlags { get; private set; }
    public enumFeatures ChangedFeatures { get; private set; }
    public bool IsClosed { get; private set; }
    public ATTPhoneEventArgs PhoneState { get; private set; }

    public override string ToString() {
      return $"ATTClientLineEventArgs({Line}):{Environment.NewLine} state={ATTCltRoot.EnumToString( NewState )},{Environment.NewLine} flags={ATTCltRoot.EnumToString( NewStateFlags )},{Environment.NewLine} change={ATTCltRoot.EnumToString( Change )},{Environment.NewLine} features={ATTCltRoot.EnumToString( ChangedFeatures )},{Environment.NewLine} closed={IsClosed}";
    }
  }

  public class ATTClientCallAddEventArgs : EventArgs {
    /// <summary>
    /// a_call must not be null, since its Line is read first.
    /// </summary>
    internal ATTClientCallAddEventArgs( IATTCall a_call ) {
      Line = a_call.Line;
      Call = a_call;
      HideEvents = false;
    }

    public IATTLine Line { get; private set; }
    public IATTCall Call { get; private set; }
    public bool HideEvents { get; set; }

    public override string ToString() {
      return $"ATTClientAddCallEventArgs({Line},{Call.Guid}):{Environment.NewLine} state={ATTCltRoot.EnumToString( Call.State )}";
    }
  }

  public class ATTClientCallEventArgs : EventArgs {
    internal ATTClientCallEventArgs( IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos ) {
      Line = a_call.Line;
      Call = a_call;
      HideEvents = false;
      Change = a_nCallChange;
      NewState = a_nNewState;
      NewStateFlags = a_nNewFlags;
      OldState = a_nOldState;
      OldStateFlags = a_nOldFlags;
      ChangedNumbers = a_nChangedNumbers;
      ChangedInfos = a_nChangedInfos;
      ChangedStateFlags = NewStateFlags ^ OldStateFlags;
      // Splits the changed bits by side: with old 0b0110 and new 0b0011, changed is 0b0101,
      // removed (set before) is 0b0100 and added (set now) is 0b0001.
      RemovedStateFlags = ChangedStateFlags & OldStateFlags;
      AddedStateFlags = ChangedStateFlags & NewStateFlags;
    }

    /// <summary>
    /// Compares current state and flags against CS_UNKNOWN and CSF_EMPTY, so every current flag
    /// appears in AddedStateFlags. The change and info masks are -1, which sets all bits, and the
    /// number mask sets the low 16 bits.
    /// </summary>
    public static ATTClientCallEventArgs CreateSnapshot( IATTCall a_call ) {
      if( a_call == null ) throw new ArgumentNullException( nameof( a_call ) );
      return new ATTClientCallEventArgs(
        a_call,
        a_call.State,
        enumCallStates.CS_UNKNOWN,
        a_call.Flags,
        enumCallStateFlags.CSF_EMPTY,
        (enumCallChange)( -1 ),
        (enumCallNumbers)0xFFFF,
        (enumCallInfo)( -1 )
      );
    }

    public IATTLine Line { get; private set; }
    public IATTCall Call { get; private set; }
    public bool HideEvents { get; set; }
    public enumCallChange Change { get; private set; }
    public enumCallStates NewState { get; private set; }
    public enumCallStateFlags NewStateFlags { get; private set; }
    public enumCallStateFlags ChangedStateFlags { get; private set; }
    public enumCallStateFlags RemovedStateFlags { get; private set; }
    public enumCallStateFlags AddedStateFlags { get; private set; }
    public enumCallStates OldState { get; private set; }
    public enumCallStateFlags OldStateFlags { get; private set; }
    public enumCallNumbers ChangedNumbers { get; private set; }
    public enumCallInfo ChangedInfos { get; private set; }

    public override string ToString() {
      return $"ATTClientCallEventArgs({Line},{Call.Guid}):{Environment.NewLine} state={ATTCltRoot.EnumToString( OldState )}->{ATTCltRoot.EnumToString( NewState )},{Environment.NewLine} flags={ATTCltRoot.EnumToString( OldStateFlags )}->{ATTCltRoot.EnumToString( NewStateFlags )},{Environment.NewLine} change={ATTCltRoot.EnumToString( Change )}";
    }
  }

  public class ATTClientAgentEventArgs : EventArgs {
    /// <summary>
    /// Stores the values as passed, with nothing derived.
    /// </summary>
    internal ATTClientAgentEventArgs( IATTAgent a_agent, enumAgentStates a_nNewState, enumAgentStates a_nOldState, enumAgentChange a_nAgentChange ) {
      Agent = a_agent;
      NewState = a_nNewState;
      OldState = a_nOldState;
      Change = a_nAgentChange;
    }

    public IATTAgent Agent { get; private set; }
    public enumAgentStates NewState { get; private set; }
    public enumAgentStates OldState { get; private set; }
    public enumAgentChange Change { get; private set; }

    public override string ToString() {
      return $"ATTClientAgentEventArgs({Agent}):{Environment.NewLine} state={ATTCltRoot.EnumToString( OldState )}->{ATTCltRoot.EnumToString( NewState )}, change={ATTCltRoot.EnumToString( Change )}";
    }
  }
}
