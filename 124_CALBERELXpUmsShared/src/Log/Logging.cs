/*
 * Writes debug and error lines to an Atlas client log named after the running program. The
 * constructor resolves that name and stores the logger in a static field, so every instance shares
 * the logger most recently created. LogDebug and LogError pass a level string to Log, which
 * prefixes the caller's method name.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CALBEREL.XpUmsShared.Log
{
    public class Logging
    {
        private static IATLog logger;

        public Logging()
        {
            string assemblyName = string.Empty;
            var assemblyFullName = Assembly.GetEntryAssembly();
            if (assemblyFullName == null)
            {
                var CurrentProcess = Process.GetCurrentProcess();
                if (CurrentProcess != null)
                {
                    var MainModule = CurrentProcess.MainModule;
                    if (MainModule != null && MainModule.FileName != null)
                        assemblyName = Path.GetFileName(MainModule.FileName);
                }
            }
            else
                assemblyName = assemblyFullName.FullName.Split(',').First();

            logger = ATLogFactory.GetOrCreateClientLog(assemblyName, ATLogLevelCategory.XPUms);
        }

        private void Log(string level, string message)
        {
            // Null, empty or whitespace-only messages are dropped.
            if (logger == null || message == null || message.Trim().Equals(string.Empty))
                return;

            if (level.Equals("Debug") || level.Equals("Error"))
            {
                string methodName = null;

                // Frame 0 is Log and frame 1 is LogDebug or LogError, so frame 2 is the method
                // that called them.
                StackFrame CallStack = new StackFrame(2);
                if (CallStack != null)
                {
                    MethodBase CurrentMethod = CallStack.GetMethod();
                    if (CurrentMethod != null)
                        methodName = CurrentMethod.Name;
                }

                // A message is capitalized only when no method name was found, e.g. "started"
                // becomes "Started" but "Run: started" keeps its case.
                string logLine = (methodName != null ? $"{methodName}: " : string.Empty) + (methodName == null ? message.Substring(0, 1).ToUpper() + (message.Length < 2 ? string.Empty : message.Substring(1)) : message);
                if (level.Equals("Debug"))
                    logger.INFO(logLine);
                else
                    logger.ERROR(logLine);
            }
        }

        public void LogDebug(string message)
        {
            Log("Debug", message);
        }

        public void LogError(string message)
        {
            Log("Error", message);
        }
    }
}
