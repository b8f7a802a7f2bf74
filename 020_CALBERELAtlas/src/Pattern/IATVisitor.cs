/*
 * Visits an untyped node with a parameter and returns an untyped result.
 */
using System;

namespace CALBEREL.Atlas.Pattern
{
    public interface IATVisitor
    {
        Object Visite(Object a_node, object a_param);
    }
}
