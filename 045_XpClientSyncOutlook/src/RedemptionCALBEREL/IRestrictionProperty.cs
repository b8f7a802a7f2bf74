/*
 * Declares an imported COM interface, identified by its GUID, that adds three read-write
 * properties to _IRestriction; the runtime supplies each accessor and routes it to the COM object
 * through the stated dispatch ID.
 */
namespace RedemptionCALBEREL
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("3D177BA8-BF8C-45E2-8CA2-20ACA6269A68")]
    [TypeIdentifier]
    [ComImport]
    public interface IRestrictionProperty : _IRestriction
    {
        /// <summary>
        /// Dispatch IDs must match the COM server's own numbering, so changing 10 would reach a
        /// different member.
        /// </summary>
        [DispId(10)]
        PropsRelop relop { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(10)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(10)] set; }

        [DispId(2)]
        int ulPropTag { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] set; }

        /// <summary>
        /// UnmanagedType.Struct on an object marshals it as a VARIANT, so any value type the COM
        /// side accepts can pass through.
        /// </summary>
        [DispId(3)]
        object lpProp { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] get; [param: In] [param: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] set; }
    }
}
