/*
 * In_CreateMsg yields an untyped message on Out_CreateMsg; that object is what In_SendMsg takes,
 * with the outcome on Out_SendMsg.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CALBEREL.Component.contracts.GetUMSettings
{
	public interface IProcessDartMessage
	{
		void In_CreateMsg();
		event Action<object> Out_CreateMsg;

		void In_SendMsg( object a_msg );
		event Action<bool, string> Out_SendMsg;

        event Action<string> Out_Log_Error;
        event Action<string> Out_Log_Debug;
	}
}
