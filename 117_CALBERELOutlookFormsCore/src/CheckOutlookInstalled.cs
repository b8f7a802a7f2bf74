/*
 * Reports through Out_Installed whether Outlook looks installed, from two registry checks. It
 * first looks for a LastAccessInstall value under HKLM SOFTWARE\Microsoft\Office\Common, and only
 * if that fails checks for the HKCR Outlook.Application\CLSID key. Any exception from either check
 * is logged through Out_Log_Error and counts as false. All three events are raised without null
 * checks, so handlers must be attached before In_Execute is called.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace CALBEREL.Outlook.Forms.Core
{
   class CheckOutlookInstalled
   {
      private const string LogPrefix = "CheckOutlookInstalled ";

      public event Action<string> Out_Log_Error;
      public event Action<string> Out_Log_Debug;
      public event Action<bool> Out_Installed;


      public void In_Execute()
      {
         // The COM check runs only when the first check returns false, so Out_Installed is raised
         // once per call.
         if (Try_Get_LastAccessInstall())
         {
            Out_Installed(true);
            return;
         }

         Out_Installed (Try_Check_COM_Registry());
         
      }


      

      /// <summary>
      /// Check whether Outlook is installed. Checks for HKLM Registry Value LastAccessInstall in key SOFTWARE\Microsoft\Office\Common.
      /// </summary>
      /// <returns></returns>
      private bool Try_Get_LastAccessInstall()
      {
         RegistryKey rk = null;
         bool result = false;
         string regKey = @"SOFTWARE\Microsoft\Office\Common";

         try
         {
            rk = Registry.LocalMachine.OpenSubKey(regKey);

            if (rk == null)
            {
               Out_Log_Debug(string.Format("{0}.Try_Get_LastAccessInstall OpenSubKey HKLM\\{1} returned null => cancel registration", LogPrefix, regKey));
               return false;
            }

            Out_Log_Debug(string.Format("{0}.Try_Get_LastAccessInstall read values from HKLM\\{1}", LogPrefix, regKey));
            // Lists every value name under the key in the debug log, so a failed match can be
            // diagnosed from the log.
            rk.GetValueNames().ToList().ForEach(name =>
            {
               Out_Log_Debug(string.Format("-> '{0}'", name));
            });

            // The match ignores case because it lowercases each name, so "LASTACCESSINSTALL" also
            // counts; only the name's presence matters, not its value.
            result = rk.GetValueNames().Where(x => x.ToLower() == "lastaccessinstall").Count() != 0;
         }
         catch (Exception ex)
         {
            Out_Log_Error(string.Format("{0}.Try_Get_LastAccessInstall Exception: {1}", LogPrefix, ex));
         }
         finally
         {
            // The finally also runs on the early return above, but rk is null on that path, so
            // nothing is closed there.
            if (rk != null)
               rk.Close();
         }

         Out_Log_Debug(string.Format("{0}.Try_Get_LastAccessInstall returns: '{1}'", LogPrefix, result));
         return result;
      }



      /// <summary>
      /// Checks whether Outlook is installed by checking HKEY_CLASSES_ROOT/Outlook.Application/CLSID.
      /// </summary>
      /// <returns></returns>
      private bool Try_Check_COM_Registry()
      {
         RegistryKey rk = null;
         bool result = false;

         try
         {
            rk = Registry.ClassesRoot.OpenSubKey("Outlook.Application\\CLSID");
            // Only the key's existence counts; no value under it is read.
            result = rk != null;
         }
         catch (Exception ex)
         {
            Out_Log_Error(string.Format("{0}.Try_Check_COM_Registry Exception: {1}", LogPrefix, ex));
         }
         finally
         {
            if (rk != null)
               rk.Close();
         }

         Out_Log_Debug(string.Format("{0}.Try_Check_COM_Registry returns: '{1}'", LogPrefix, result));
         return result;
      }

   }
}
