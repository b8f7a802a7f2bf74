using System;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Marks a service or callback contract for which a client proxy is generated.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, Inherited = false)]
    public sealed class GenerateProxyAttribute : Attribute
    {
    }
}
