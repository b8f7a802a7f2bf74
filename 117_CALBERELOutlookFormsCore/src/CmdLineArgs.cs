/*
 * Recognises command-line switches. Each Is_ method passes the raw arguments and the two accepted
 * spellings of one switch, a dash form and a slash form, to Check, which reports whether any
 * argument matches. The switches are independent flags, and nothing here rejects combinations such
 * as register and unregister given together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Outlook.Forms.Core
{
  public static class CmdLineArgs
  {
    #region Members

    /// <summary>
    /// Both spellings must stay lowercase, because Check lowercases only the incoming arguments and
    /// compares them with these constants.
    /// </summary>
    public const string Clear_Cache_1 = "-c";
    public const string Clear_Cache_2 = "/c";

    public const string Register_1 = "-r";
    public const string Register_2 = "/r";

    public const string Unregister_1 = "-u";
    public const string Unregister_2 = "/u";

    public const string Silent_1 = "/s";
    public const string Silent_2 = "-s";

    public const string ForceInstall_1 = "/f";
    public const string ForceInstall_2 = "-f";

    public const string No_Clear_Cache1 = "/n";
    public const string No_Clear_Cache2 = "-n";

    #endregion

    public static bool Is_ClearCache(string[] a_args)
    {
      return Check(a_args, new List<string>() { Clear_Cache_1, Clear_Cache_2 });
    }

    public static bool Is_Register(string[] a_args)
    {
      return Check(a_args, new List<string>() { Register_1, Register_2 });
    }

    public static bool Is_Unregister(string[] a_args)
    {
      return Check(a_args, new List<string>() { Unregister_1, Unregister_2 });
    }

    public static bool Is_Silent(string[] a_args)
    {
      return Check(a_args, new List<string>() { Silent_1, Silent_2 });
    }

    public static bool Is_ForceInstall(string[] a_args)
    {
      return Check(a_args, new List<string>() { ForceInstall_1, ForceInstall_2 });
    }
    
    public static bool Is_NoClearCache(string[] a_args)
    {
      return Check(a_args, new List<string>() { No_Clear_Cache1, No_Clear_Cache2 });
    }

    /// <summary>
    /// Scans every argument and does not stop at the first hit. The result is true if at least one
    /// lowercased argument exactly equals an entry of a_matchArgs, so "/C" matches but "/cx" does
    /// not. An empty array yields false.
    /// </summary>
    private static bool Check(IEnumerable<string> a_args, IEnumerable<string> a_matchArgs)
    {
      bool retVal = false;
      a_args.ToList().ForEach(x =>
      {
        if (a_matchArgs.Contains(x.ToLower()))
        {
          retVal = true;
        }
      });

      return retVal;
    }
  }
}
