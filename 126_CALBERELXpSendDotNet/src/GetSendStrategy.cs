/*
 * Turns a strategy key into a new send strategy and passes it to Out_Strategy; the "Notes" key
 * hands over null, and any other key invokes nothing.
 */
using System;
using CALBEREL.XpSendDotNet.SendStrategy.Commander;
using CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi;

namespace CALBEREL.XpSendDotNet
{
  internal class GetSendStrategy
  {
    #region - - - - - - Implementation - - - - - -

    public void Execute(string a_sendStrategyKey, Action<ISendUMStrategy> Out_Strategy)
    {
      switch (a_sendStrategyKey)
      {
        case "DirectRemoting_respectively_Mapi":
          Out_Strategy.Invoke(new SendStrategyDirectRespectivelyMapi());
          break;
        case "Commander":
          Out_Strategy.Invoke(new SendStrategyCommander());
          break;
        // The callback must accept a null strategy for this key.
        case "Notes":
          Out_Strategy.Invoke(null);
          break;
      }
    }

    #endregion
  }
}
