using System;
using CALBEREL.Atlas.Log;
using Microsoft.Office.Interop.Outlook;

namespace CALBEREL.Outlook.Forms.Core
{
   /// <summary>
   /// Entry of the forms programs (Register.App, Unregister.App, ClearCache.App): checks that Outlook is installed,
   /// removes the keys of old add-ins, then runs the strategy the command line names. A caller that runs inside
   /// Outlook hands over its Outlook; the programs pass null, so the registration starts its own.
   /// </summary>
   public class Main
   {
      private const string LogPrefix = "Main - ";

      private static readonly IATLog s_log = CreateLog();

      /// <summary>
      /// The Outlook handed over to In_Execute; null when the registration has to create and log on to its own.
      /// </summary>
      internal static _Application OutlookApp { get; private set; }

      public void In_Execute(string[] a_args, _Application a_outlookApp)
      {
         OutlookApp = a_outlookApp;

         var checkOutlookInstalled = new CheckOutlookInstalled();
         checkOutlookInstalled.Out_Log_Debug += Log_Debug;
         checkOutlookInstalled.Out_Log_Error += Log_Error;

         var removeRegistryKeysFromOldVersion = new RemoveRegistryKeysFromOldVersion();
         removeRegistryKeysFromOldVersion.Out_Log_Debug += Log_Debug;
         removeRegistryKeysFromOldVersion.Out_Log_Error += Log_Error;

         var strategyFactory = new ProcessOlFormStrategyFactory();
         strategyFactory.Out_Log_Debug += Log_Debug;

         checkOutlookInstalled.Out_Installed += (installed) =>
         {
            if (!installed)
            {
               Log_Debug($"{LogPrefix}Outlook is not installed - nothing to do");
               return;
            }

            removeRegistryKeysFromOldVersion.In_Execute();
            strategyFactory.In_Execute(a_args);
         };

         strategyFactory.Out_Strategy += (found, strategy) =>
         {
            // Without a known switch there is nothing to run.
            if (!found)
               return;

            strategy.Out_Log_Debug += Log_Debug;
            strategy.Out_Log_Error += Log_Error;
            strategy.In_Execute(a_args);
         };

         checkOutlookInstalled.In_Execute();
      }

      private static IATLog CreateLog()
      {
         ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();
         return ATLogFactory.GetOrCreateClientLog("Outlook.Forms");
      }

      private static void Log_Debug(string a_msg)
      {
         s_log.INFO(a_msg);
      }

      private static void Log_Error(string a_msg)
      {
         s_log.ERROR(a_msg);
      }
   }
}
