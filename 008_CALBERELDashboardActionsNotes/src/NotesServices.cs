/*
 * Finds the Notes client through the registry and starts it on a URL. GetNotesPath reads the
 * "path" value under HKLM SOFTWARE\Lotus\Notes and appends "notes". It returns an empty string
 * when the key is missing or the read fails, and the caller treats that as failure. InvokeNotes
 * passes the URL as one quoted argument, waits half a second and logs the start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace CALBEREL.Dashboard.Actions.Notes
{
    using static CALBEREL.Dashboard.Log;
    static class NotesServices
    {
        public static string GetNotesPath()
        {
            RegistryKey rk = null;
            string notesPath = "";
            try
            {
                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Lotus\Notes");
                if (rk != null)
                {
                    // A missing "path" value makes ToString throw, so notesPath stays empty;
                    // "C:\Notes" becomes "C:\Notes\notes".
                    notesPath = rk.GetValue("path").ToString();
                    notesPath = Path.Combine(notesPath, "notes");
                }
            }
            catch (Exception ex)
            {
                Common.ERROR("Failed to read path to notes.exe from registry: {0}", new List<object>() { ex });
            }
            finally
            {
                // The key is closed whether the read succeeded or threw.
                if (rk != null)
                {
                    rk.Close();
                    rk.Dispose();
                }
            }
            return notesPath;
        }

        public static void InvokeNotes(string notesPath, string url)
        {
            Common.INFO("Start Notes process. NotesPath: '{0}' - Url: '{1}'", new List<object>() { notesPath, url });
            // Quotes are stripped from the link before wrapping it in quotes, so it stays a single
            // command-line argument; trailing backslashes are doubled so they do not escape the closing quote.
            string link = (url ?? string.Empty).Replace("\"", string.Empty);
            // For example, the link `abc\` has one trailing backslash and is passed as `"abc\\"`.
            Process.Start(notesPath, "\"" + link + new string('\\', link.Length - link.TrimEnd('\\').Length) + "\"");
            Thread.Sleep(500);
            Common.INFO("Finished to start Notes Process.");
        }
    }
}
