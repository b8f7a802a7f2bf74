/*
 * Picks the form strategy to run from the command-line arguments and reports it through
 * Out_Strategy. The checks run in a fixed order: clear cache, then register, then unregister, so
 * the first match wins when several options are given. With no match it reports false with a null
 * strategy. The lowercased copy in _args is used only for the debug log; the CmdLineArgs checks
 * receive the original array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.Outlook.Forms.Core
{
   /// <summary>
   /// Creates the proper IProcessFormStrategy to run.
   /// </summary>
   class ProcessOlFormStrategyFactory
   {
      private const string LogPrefix = "ProcessFormStrategyFactory - ";
      private List<string> _args;

      public event Action<string> Out_Log_Debug;
     

      public event Action<bool, IProcessOlFormStrategy> Out_Strategy;


      public void In_Execute(string[] a_args)
      {
         // Must run before Log, which reads _args; a null array throws here.
         Prepare_Args(a_args);

         Log ();

         if (CmdLineArgs.Is_ClearCache(a_args))
         {
            Out_Log_Debug(string.Format("{0} Create 'ClearCacheStrategy'", LogPrefix));
            Out_Strategy(true, new ClearCache.ClearCacheOlFormStrategy());
            return;
         }

         if (CmdLineArgs.Is_Register(a_args))
         {
            Out_Log_Debug(string.Format("{0} Create 'RegisterStrategy'", LogPrefix));
            // The register strategy gets true unless the no-clear-cache option is also present.
            Out_Strategy(true, new Register.RegisterOlFormStrategy(!CmdLineArgs.Is_NoClearCache(a_args)));
            return;
         }

         if (CmdLineArgs.Is_Unregister(a_args))
         {
            Out_Log_Debug(string.Format("{0} Create 'UnregisterStrategy'", LogPrefix));
            Out_Strategy(true, new Unregister.UnregisterOlFormStrategy());
            return;
         }

         Out_Log_Debug(string.Format("{0} no matching Registry found", LogPrefix));
         Out_Strategy(false, null);
      }

      private void Prepare_Args(IEnumerable<string> a_args)
      {
         // A new list on every call, so arguments from an earlier call are never logged again.
         _args = new List<string>();
         a_args.ToList().ForEach(x =>
         {
            _args.Add(x.ToLower());
         });
      }

      private void Log ()
      {
         StringBuilder logMsg = new StringBuilder ("PassedArguments ");
         
         _args.ForEach(x =>
         {
            // AppendLine puts each quoted argument on its own line, each followed by a comma.
            logMsg.AppendLine(string.Format("'{0}', ", x));
         });

         Out_Log_Debug (string.Format ("{0}{1}", LogPrefix, logMsg));
      }

   }
}
