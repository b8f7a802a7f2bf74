/*
 * Takes an assembly path and a switch from the command line and registers or unregisters that
 * assembly for COM through COMHelper. With no path, or a switch that matches neither form, Main
 * does nothing.
 */
using System;
using System.Linq;

namespace COMRegistrator
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string assemblyWithFullpath = string.Empty;
            string switchValue = string.Empty;
            if (args.Any() && !string.IsNullOrEmpty(args[0].ToString()))
            {
                assemblyWithFullpath = args[0].ToString();
            }

            if (args.Count() > 1 && !string.IsNullOrEmpty(args[1].ToString()))
            {
                switchValue = args[1].ToString();
            }

            // ToLower lets "/RegServer" or "-REGSERVER" match too. An exception from COMHelper is
            // not caught, so it ends the process.
            if (switchValue.ToLower().Equals("-regserver") || switchValue.ToLower().Equals("/regserver"))
            {
                if (!string.IsNullOrEmpty(assemblyWithFullpath))
                {
                    COMHelper.Register(assemblyWithFullpath);
                    return;
                }
            }

            if (switchValue.ToLower().Equals("-unregserver") || switchValue.ToLower().Equals("/unregserver"))
            {
                if (!string.IsNullOrEmpty(assemblyWithFullpath))
                {
                    COMHelper.Unregister(assemblyWithFullpath);
                    return;
                }
            }
        }
    }
}
