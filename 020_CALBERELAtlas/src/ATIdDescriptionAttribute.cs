using System;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Kind of id that an ATIdDescriptionAttribute documents.
    /// </summary>
    public enum ATIdType
    {
        ErrorId,
    }

    /// <summary>
    /// Documents an id (e.g. the error behind a resource factory) with a description for readers of the code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ATIdDescriptionAttribute : Attribute
    {
        public ATIdDescriptionAttribute(ATIdType a_idType, string a_description)
        {
            IdType = a_idType;
            Description = a_description;
        }

        public ATIdType IdType { get; private set; }

        public string Description { get; private set; }
    }
}
