/*
 * Extension methods that forward calls to IMClient.Interface. GetUserState turns the out-parameter
 * GetState call into a returned Tuple of state and registrations. EnableUserStateEvents passes its
 * flags through and returns the Interface's ATUri result unchanged.
 */
namespace CALBEREL.Atlas.IM.Server
{
    using System;
    using System.Collections.Generic;

    public static class IMServerExtensions
    {
        public static void Connect(this IMClient a_this)
        {
            a_this.Interface.Connect();
        }

        public static ATUri EnableUserStateEvents(this IMClient a_this, ATUri a_user,
                                                  bool a_stateChange, bool a_registrationChange)
        {
            return a_this.Interface.EnableOnStateChanged(a_user, a_stateChange, a_registrationChange);
        }

        public static Tuple<IMState, List<IMRegistration>> GetUserState(this IMClient a_this, ATUri a_user)
        {
            a_this.Interface.GetState(a_user, out var state, out var registrations);
            return Tuple.Create(state, registrations);
        }
    }

}
