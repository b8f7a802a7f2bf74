/*
 * In_SetMWI takes an MWIStates value; its outcome comes back as a bool on Out_SetMWI_Result.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Component.contracts.GetUMSettings
{
    public interface IControlMWI 
    {
        void In_SetMWI(MWIStates a_state);
        event Action<bool> Out_SetMWI_Result;
        event Action<string> Out_Log_Error;
        event Action<string> Out_Log_Debug;
    }
}
