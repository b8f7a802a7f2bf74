namespace CALBEREL.Atlas.Telephony
{
    using System;

    /// <summary>
    /// Marks a type that is part of a contract between client and server (or the softphone
    /// plug-ins): its members and values must not be changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct, Inherited = false)]
    public sealed class ATDoNotModifyAttribute : Attribute
    {
    }

    /// <summary>
    /// Ties a contract interface to the interfaces it maps to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, Inherited = false)]
    public sealed class ATContractMapAttribute : Attribute
    {
        public ATContractMapAttribute(Type a_contract, params Type[] a_mappedTo)
        {
            Contract = a_contract;
            MappedTo = a_mappedTo;
        }

        public Type Contract { get; private set; }
        public Type[] MappedTo { get; private set; }
    }
}
