/*
 * Forwards the command-line arguments to the core In_Execute entry point, with "-c" appended after
 * them.
 */
using System.Collections.Generic;

namespace CALBEREL.Outlook.Forms.ClearCache.App
{
  public class Program
  {
    public static void Main(string[] args)
    {
      var argsList = new List<string>();
      argsList.AddRange(args);
      argsList.Add("-c");
      new CALBEREL.Outlook.Forms.Core.Main().In_Execute(argsList.ToArray(), null);
    }
  }
}
