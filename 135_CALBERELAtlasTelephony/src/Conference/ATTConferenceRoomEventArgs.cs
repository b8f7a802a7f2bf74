namespace CALBEREL.Atlas.Telephony.Conference
{
   /// <summary>
   /// <b>EventArgs for the StateChanged event of the ATTConferenceRoom class</b> <br/>
   /// <br/>
   /// Return state change of ATTConferenceRoom
   /// </summary>
   public class ATTConferenceRoomEventArgs : System.EventArgs
   {
      /// <summary>
      /// Constructor sets up the args class with the room and old, new state.
      /// </summary>
      /// <param name="a_room">conference room</param>
      /// <param name="a_newState">new room state</param>
      /// <param name="a_oldState">old room state</param>
      internal ATTConferenceRoomEventArgs(ATTConferenceRoom a_room, enumConferenceRoomStates a_newState, enumConferenceRoomStates a_oldState)
      {
         // The constructor takes the new state before the old one, so callers must pass them in
         // that order or the two properties come out swapped.
         Room = a_room;
         NewState = a_newState;
         OldState = a_oldState;
      }

      /// <summary>
      /// Conference room that generated the event
      /// </summary>
      public ATTConferenceRoom Room { get; private set; }

      /// <summary>
      /// New state of room
      /// </summary>
      public enumConferenceRoomStates NewState { get; private set; }

      /// <summary>
      /// Old state of room before it changed to the new state
      /// </summary>
      public enumConferenceRoomStates OldState { get; private set; }

      /// <summary>
      /// String value that describes the class.
      /// </summary>
      public override string ToString()
      {
         // The placeholders are numbered so the text reads old state, then new state, then the
         // room, although the arguments are passed room first; a null Room shows as empty text.
         return string.Format("ATTConferenceRoomEventArgs: state={1}->{2}, {0}", Room, OldState, NewState);
      }
   }
}
