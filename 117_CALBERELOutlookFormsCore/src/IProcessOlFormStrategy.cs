/*
 * Contract for a strategy run with console arguments that reports through two log events.
 */
using System;

namespace CALBEREL.Outlook.Forms.Core
{
    internal interface IProcessOlFormStrategy
    {
        void In_Execute(string[] args);

        event Action<string> Out_Log_Error;
        event Action<string> Out_Log_Debug;
    }
}
