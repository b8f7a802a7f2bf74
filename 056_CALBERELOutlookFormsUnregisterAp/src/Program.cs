/*
 * Runs the core Main's In_Execute with the command-line arguments plus a trailing "-u", and null
 * as its second argument.
 */
using System.Collections.Generic;
using CALBEREL.Outlook.Forms.Core;

namespace CALBEREL.Outlook.Forms.Unregister.App {
    public class Program {
        public static void Main(string[] args) {
            var streamlineArgs = new List<string>();
            streamlineArgs.AddRange(args);
            streamlineArgs.Add("-u");

            // The full namespace picks the core library's Main class, not this class's Main
            // method.
            var instance = new CALBEREL.Outlook.Forms.Core.Main();
            instance.In_Execute(streamlineArgs.ToArray(), null);
        }
    }
}
