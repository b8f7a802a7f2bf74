using System.Collections.Generic;
using System;
using CALBEREL.Outlook.Forms.Core;
using CALBEREL.Outlook.Forms.Register;

namespace CALBEREL.Outlook.Forms.Register.App
{
    // this "app" starts the form registration in a new process,without Outlook GUI!

    public class Program
    {

        public static void Main(String[] args)
        {
            // pass arguments...
            List<string> sArgs = new List<string>();
            // Caller arguments go first, so the two fixed switches always follow them and are
            // passed on every run.
            sArgs.AddRange(args);
            sArgs.Add("/f");
            sArgs.Add("-r");


            // All arguments reach the shared registration routine as one array.
            new CALBEREL.Outlook.Forms.Core.Main().In_Execute(sArgs.ToArray(), null);

        } // Main
    } // Program
} // namespace CALBEREL.Outlook.Forms.Register.App
