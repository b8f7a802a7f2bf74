/*
 * Finds out which mail program the system names as default, and starts a URL with a fallback to an
 * installed program. GetDefaultMailClient reads the unnamed value of the Software\Clients\Mail
 * key, first for the current user and then for the local machine, and maps the name to an
 * EnDefaultMailClient value. NotesHelper passes a URL to Process.Start. Only when that throws does
 * it start the program path read from the local machine registry, with the URL as argument.
 */
using System;
using System.Diagnostics;
using System.IO;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Model;
using Microsoft.Win32;

namespace CALBEREL.Common
{
    public static class GetDefaultMailClient
    {
        /// <summary>
        /// Returns the registry entry of the default mail client
        /// </summary>
        /// <returns></returns>
        public static EnDefaultMailClient Execute()
        {
            try
            {
                string defaultMailClient = "";
                if (!String.IsNullOrEmpty(DefaultMailClientHKCU()))
                {
                    defaultMailClient = DefaultMailClientHKCU();
                }
                else
                {
                    defaultMailClient = DefaultMailClientHKLM();
                }

                // The names are compared exactly and case-sensitively, so a name that differs only
                // in case is reported as Unknown.
                if (defaultMailClient.Equals("Microsoft Outlook"))
                {
                    return EnDefaultMailClient.Outlook;
                }
                else if (defaultMailClient.Equals("Lotus Notes") || defaultMailClient.Equals("IBM Notes") || defaultMailClient.Equals("HCL Notes"))
                {
                    return EnDefaultMailClient.Notes;
                }
                else if (!String.IsNullOrEmpty(defaultMailClient))
                {
                    return EnDefaultMailClient.Unknown;
                }
                else
                {
                    return EnDefaultMailClient.None;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// GetValue(null) reads the key's unnamed default value. A missing key or value yields an
        /// empty string, never null, so Execute can call Equals on the result.
        /// </summary>
        private static string DefaultMailClientHKCU()
        {
            string strDefaultMailClientHKCU = String.Empty;

            using (RegistryKey kCUkey = Registry.CurrentUser.OpenSubKey(@"Software\Clients\Mail", false))
            {
                if (kCUkey != null)
                {
                    strDefaultMailClientHKCU = kCUkey.GetValue(null)?.ToString() ?? String.Empty;
                }
            }

            return strDefaultMailClientHKCU;
        }

       private static string DefaultMailClientHKLM()
        {
            string strDefaultMailClientHKLM = String.Empty;

            using (RegistryKey lMkey = Registry.LocalMachine.OpenSubKey(@"Software\Clients\Mail", false))
            {
                if (lMkey != null)
                {
                    strDefaultMailClientHKLM = lMkey.GetValue(null)?.ToString() ?? String.Empty;
                }
            }

            return strDefaultMailClientHKLM;
        }
    }

    public static class NotesHelper
    {
        public static void StartNotes(string a_notesUrl)
        {
            try
            {
                // Any exception of this first start leads to the retry below; an exception of the
                // retry itself reaches the caller.
                Process.Start(a_notesUrl);
            }
            catch (Exception e)
            {
                XPLog.Main.TRACE("Call {0} failed with Exception: {1}", new object[] { "Notes:", e }, ATLogEventType.Auto, ATLogLevel.Debug);
                string notesPath = GetNotesPath(); //V9.0
                XPLog.Main.TRACE("Retry with NotesPath: '{0}' - NotesUrl: '{1}'", new object[] { notesPath, a_notesUrl }, ATLogEventType.Auto, ATLogLevel.Debug); //V9.0
                Process.Start(notesPath, a_notesUrl); //V9.0
            }
        }

        /// <summary>
        /// Returns the "path" value with the file name "notes" appended, e.g. D:\App becomes
        /// D:\App\notes. A missing key gives an empty string. A missing value makes ToString throw,
        /// which is logged and also gives an empty string.
        /// </summary>
        private static string GetNotesPath()
        {
            RegistryKey key = null;
            string notesProgramPath = "";
            try
            {
                key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Lotus\\Notes");
                if (key != null)
                {
                    notesProgramPath = key.GetValue("path").ToString();
                    notesProgramPath = System.IO.Path.Combine(notesProgramPath, "notes");
                    XPLog.Main.TRACE("Read notes path from registry: {0}", new object[] { notesProgramPath }, ATLogEventType.Auto, ATLogLevel.Debug);
                }
            }
            catch (Exception ex)
            {
                XPLog.Main.ERROR("Failed to read path to notes.exe from registry: {0}", new[] { ex });
            }
            finally
            {
                // The key is not in a using block, so it is disposed here whether or not reading
                // failed.
                key?.Dispose();
            }
            return notesProgramPath;
        }
    }
}
