namespace CALBEREL.Atlas.Telephony.Conference
{
  using System;

  /// <summary>
  /// Args given to line events
  /// </summary>
  public class ATTConferenceLineEventArgs : EventArgs
  {
    internal ATTConferenceLineEventArgs(ATTConferenceLine a_line, enumLineStates a_newState, enumLineStates a_oldState, enumLineChange a_change, enumFeatures a_changedFeatures)
    {
      Line = a_line;
      Change = a_change;
      NewState = a_newState;
      OldState = a_oldState;
      ChangedFeatures = a_changedFeatures;
      // XOR of the two states leaves exactly the flag bits that differ; bits set in both or in
      // neither drop out.
      var flags = NewState ^ OldState;
      // Bits 4 to 19 count as attributes; the low four bits belong to neither set and never show
      // up as changed here.
      ChangedAttributes = flags & (enumLineStates)0x000FFFF0;
      // Bits 20 to 31 count as capabilities; unchecked is needed because 0xFFF00000 does not fit a
      // signed int.
      ChangedCaps = flags & (enumLineStates)unchecked((int)0xFFF00000);
    }
    /// <summary>
    /// The affected line
    /// </summary>
    public ATTConferenceLine Line
    {
      get;
      private set;
    }
    /// <summary>
    /// Type of change
    /// </summary>
    public enumLineChange Change
    {
      get;
      private set;
    }
    /// <summary>
    /// New state of affected line
    /// </summary>
    public enumLineStates NewState
    {
      get;
      private set;
    }
    /// <summary>
    /// Old state of affected line
    /// </summary>
    public enumLineStates OldState
    {
      get;
      private set;
    }
    /// <summary>
    /// The changed attribute flags
    /// </summary>
    public enumLineStates ChangedAttributes
    {
      get;
      private set;
    }
    /// <summary>
    /// The changed capability flags
    /// </summary>
    public enumLineStates ChangedCaps
    {
      get;
      private set;
    }
    /// <summary>
    /// in Change is FeaturesChanged: set of features that have changed
    /// </summary>
    public enumFeatures ChangedFeatures
    {
      get;
      private set;
    }

    /// <summary>String representation for debugging</summary>
    public override string ToString()
    {
      // Line must not be null here. Argument {4} is a line break, so the output spans several
      // lines.
      return string.Format("ATTConverenceLineEventArgs({0}):{4} state={1}->{2},{4} change={3}", Line.Name,
        ATTCltRoot.EnumToString(OldState), ATTCltRoot.EnumToString(NewState), ATTCltRoot.EnumToString(Change), Environment.NewLine);
    }
  }
}
