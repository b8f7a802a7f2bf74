/*
 * Declares an imported COM dual interface for one named property, and the COM object serves each
 * of its members. Value can be read and written, while Name, Flags, DefaultValue and VarType are
 * read-only.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("E4D5412C-CD82-11D3-AD69-0000E86AC553"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IProperty
    {
        [DispId(1)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        /// <summary>
        /// The getter and setter share DispId 2, which makes them the COM get/put pair of one
        /// property. Values in both directions cross as VARIANTs.
        /// </summary>
        [DispId(2)]
        object Value { [return: MarshalAs(UnmanagedType.Struct)] [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
        [DispId(3)]
        enumPropertyFlags Flags { [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        /// <summary>
        /// DefaultValue uses the same VARIANT marshalling as Value but has no setter.
        /// </summary>
        [DispId(4)]
        object DefaultValue { [return: MarshalAs(UnmanagedType.Struct)] [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(5)]
        int VarType { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
    }

}
