/*
 * Runs a command against an untyped node with an extra parameter.
 */
using System;


namespace CALBEREL.Atlas.Pattern
{
    public interface IATExecuteCommand
    {
        void Execute(Object a_node, object a_param);
    }
}
