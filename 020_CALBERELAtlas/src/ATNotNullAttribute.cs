using System;

namespace CALBEREL.Atlas
{
    /// <summary>Marks a parameter, field or return value that must not be null (documentation only).</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed class ATNotNullAttribute : Attribute
    {
    }
}
