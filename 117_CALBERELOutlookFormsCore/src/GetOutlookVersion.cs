/*
 * Finds the installed Outlook version by trying three registry sources in order and raising
 * Out_Version with the first one that succeeds. Each source returns a different form: the raw
 * LastAccessInstall value, the third dot-separated part of the CurVer name, or the major file
 * version of the executable registered under a fixed class's LocalServer32 key. Each helper passes
 * its result to a callback and returns true; any exception is logged through Out_Log_Error and
 * treated as failure, which moves on to the next source. If all three fail, Out_Version receives
 * an empty string.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CALBEREL.Outlook.Forms.Core
{
   class GetOutlookVersion
   {
      private const string LogPrefix = "GetOutlookVersion - ";

      public event Action<string> Out_Log_Error;
      public event Action<string> Out_Version;


      public void In_Execute()
      {
         // Each later source is tried only when the ones before it returned false.
         if (Try_Get_LastAccessInstall((x) =>
         {
            Out_Version(x);
         }))
            return;

         if (Try_Check_CurVer((x) =>
         {
            Out_Version(x);
         }))
            return;

         if (Try_Check_CLSID((x) =>
         {
            Out_Version(x);
         }))
            return;

         // An empty string is the signal that no source gave a version.
         Out_Version(string.Empty);
      }

      /// <summary>
      /// Get the version number using LastAccessInstall Registry Value in HKEY_LOCAL_MACHINE/SOFTWARE/Microsoft/Office/Common.
      /// </summary>
      /// <param name="out_version"></param>
      /// <returns></returns>
      private bool Try_Get_LastAccessInstall(Action<string> out_version)
      {
         RegistryKey rk = null;
         bool result = false;

         try
         {
            rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\Common");
            
            // Contains is case-sensitive here, so a value name spelled with different casing is
            // not found and the next source is tried.
            if (rk != null && rk.GetValueNames().Contains("LastAccessInstall"))
            {
               out_version (rk.GetValue("LastAccessInstall").ToString());
               result = true;
            }

         }
         catch (Exception ex)
         {
            Out_Log_Error(string.Format("{0}Try_Get_LastAccessInstall Exception: {1}", LogPrefix, ex));
         }
         finally
         {
            if (rk != null)
               rk.Close();
         }

         return result;
      }

      /// <summary>
      /// Get the version number using CurVer Registry Value in HKEY_CLASSES_ROOT/Outlook.Application.
      /// </summary>
      /// <param name="out_version"></param>
      /// <returns></returns>
      private bool Try_Check_CurVer(Action<string> out_version)
      {
         RegistryKey rk = null;
         bool result = false;

         try
         {
            rk = Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer");
            // If the CurVer key is missing, rk is null and this call throws; the catch logs it and
            // the method returns false.
            object value = rk.GetValue(null);

            // A CurVer name with fewer than three dot-separated parts makes the index below throw,
            // which is also logged as a failure.
            if (value != null)
            {
               // Outlook.Application.16 e.g. Split at '.' and return last split.
               out_version (value.ToString().Split('.')[2]);
               result = true;
            }
         }
         catch (Exception ex)
         {
            Out_Log_Error (string.Format ("{0} Try_Check_CurVer Exception: {1}", LogPrefix, ex));
         }
         finally
         {
            if (rk != null)
               rk.Close();
         }

         return result;
      }

      /// <summary>
      /// Requires Outlook.Application\CLSID to have a non-null default value, then reads the
      /// executable path from a fixed class key's LocalServer32 default value and returns that
      /// file's major version as a string.
      /// </summary>
      private bool Try_Check_CLSID(Action<string> out_version)
      {
         RegistryKey rk = null;
         bool result = false;

         try
         {
            rk = Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CLSID");

            if (rk != null)
            {
               object value = rk.GetValue(null); // {0006F03A-0000-0000-C000-000000000046}

               if (value != null)
               {
                  // The first key is closed before rk is reassigned, so the finally only has to
                  // close the second key.
                  rk.Close();
                  // Get "...\Office12\Outlook.exe"
                  rk = Registry.ClassesRoot.OpenSubKey(@"CLSID\{0006F033-0000-0000-C000-000000000046}\LocalServer32"); // Outlook.exe = {0006F033-0000-0000-C000-000000000046}
                  if (rk != null)
                  {
                     // For a file version of 16.0.x, FileMajorPart is 16 and "16" is passed on. An
                     // exception here, such as from a path GetFullPath cannot handle, is logged
                     // and the method returns false.
                     FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.GetFullPath(rk.GetValue(null).ToString()));
                     out_version (versionInfo.FileMajorPart.ToString());
                     result = true;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            Out_Log_Error (string.Format ("{0} Try_Check_CLSID Exception: {1}", LogPrefix, ex));
         }
         finally
         {
            if (rk != null)
               rk.Close();
         }

         return result;
      }
   }
}
