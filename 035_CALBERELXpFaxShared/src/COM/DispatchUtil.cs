using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace CALBEREL.XpFaxShared.COM
{

public static class DispatchUtil
{
    private const int LOCALE_SYSTEM_DEFAULT = 2048;

    /// <summary>
    /// Return an instance of <see cref="Type"/> if the given object implements
    /// the <see cref="IDispatch"/> interface.
    /// </summary>
    /// <exception cref="ArgumentException">
    /// If the argument does not implement the <see cref="IDispatch"/> interface. 
    /// </exception>
    /// <exception cref="TypeLoadException">
    /// If the specified object does not provide type information.
    /// </exception>
    [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public static Type GetType(object obj)
    {
        if (ImplementsIDispatch(obj))
        {
            // The cast cannot fail because ImplementsIDispatch has just checked it.
            return GetType((IDispatchInfo)obj);
        }
        else
        {
            throw new ArgumentException("Parameter must implement IDispatch.", "obj");
        }
    }

    private static Type GetType(IDispatchInfo obj)
    {
        Type rslt = null;

        int typeCount = 0;
        int hresult = obj.GetTypeInfoCount(out typeCount);

        // Index 0 is only valid when at least one type info is reported.
        if (hresult == 0 && typeCount > 0)
        {
            // The returned HRESULT is ignored here; a failure shows up as rslt staying null and is
            // handled below.
            obj.GetTypeInfo(0, LOCALE_SYSTEM_DEFAULT, out rslt);
        }

        if (rslt == null)
        {
            // ThrowExceptionForHR does nothing for a success code, so a zero type count or a null
            // result falls through to TypeLoadException.
            Marshal.ThrowExceptionForHR(hresult);
            throw new TypeLoadException();
        }

        return rslt;
    }

    public static bool ImplementsIDispatch(object obj)
    {
        return (obj is IDispatchInfo);
    }
}

} // end of namespace CALBEREL.XpFaxShared.COM
