/*
 * Deletes the Microsoft\Forms folder under the user's local application data folder and reports
 * the outcome through two log events. Start and finish markers bracket the run; the finally block
 * writes the finish marker even after an error, and any exception is reported through the error
 * event instead of propagating.
 */
using System;
using System.IO;

namespace CALBEREL.Outlook.Forms.Core.ClearCache
{
    internal class ClearCacheOlFormStrategy : IProcessOlFormStrategy
    {
        private const string LogPrefix = "ClearCacheOlFormStrategy - ";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        public void In_Execute(string[] args)
        {
            // This call sits outside the try block and has no null check, so Out_Log_Debug must
            // have a subscriber before In_Execute runs or the exception reaches the caller.
            Out_Log_Debug("## ClearCacheOlFormStrategy START ##");
            try
            {
                string someFormsDir = string.Format("{0}\\Microsoft\\Forms", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

                if (Directory.Exists(someFormsDir))
				{
                    // The recursive flag removes all files and subfolders; a locked or protected
                    // file throws, and the catch below only logs it.
                    Directory.Delete(someFormsDir, true);
                    Out_Log_Debug($"{LogPrefix} Directory '{someFormsDir}' successfully deleted.");
                }
                else
                    Out_Log_Debug($"{LogPrefix} Directory '{someFormsDir}' does not exists.");
            }
            catch (Exception ex)
            {
                Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                Out_Log_Debug("## ClearCacheOlFormStrategy FINISHED ##");
            }
        }
    }
}
