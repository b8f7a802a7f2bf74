using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// The members of CppCliModule that the compiled files call. CppCliModule.cs, the native runtime and STL half
/// of the C++ module, stays out of the build; each member here stands once in the assembly.
/// </summary>
internal partial class CppCliModule
{
	/// <summary>
	/// The current system time, in UTC like the native GetSystemTime.
	/// </summary>
	internal static DateTime GetSystemTime()
	{
		return DateTime.UtcNow;
	}

	[DllImport("msvcp140.dll", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrDestroy(void* exceptionPtr);
}
