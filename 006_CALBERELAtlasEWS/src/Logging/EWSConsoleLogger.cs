/*
 * Sends stream logger output to the console's standard output writer, with a given log level or
 * the base default.
 */
#region USING_DIRECTIVES
using System;

using CALBEREL.Atlas.Log;
#endregion USING_DIRECTIVES


namespace CALBEREL.Atlas.EWS.Logging
{
    public class EWSConsoleLogger : EWSStreamLogger
    {
        public EWSConsoleLogger(ATLogLevel a_level) : base(Console.Out, a_level)
        {
        }

        public EWSConsoleLogger() : base(Console.Out)
        {
        }
    }
}
