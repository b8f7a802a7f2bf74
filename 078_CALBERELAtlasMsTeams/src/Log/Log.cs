/*
 * Routes sync logging into the shared Atlas client log and also raises an event for each entry.
 * Callers use ILog, and the compiler fills in the member, file path and line through the
 * caller-info attributes. Every LogInfo, LogError and LogException overload ends in FireNewEntry.
 * FireNewEntry writes one line to the Atlas logger and then raises NewLogEntry with an
 * XP4TeamsLogEntry. The first construction installs the Atlas log manager singleton if none
 * exists.
 */
namespace CALBEREL.Atlas.MsTeams.Log
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Runtime.CompilerServices;
   using JetBrains.Annotations;

   internal interface ILog
   {
      /// <summary>
      /// Fills a_args into a_format through string.Format; the sequence itself must not be null,
      /// though single items may be.
      /// </summary>
      void LogInfo(string a_format, [NotNull] [ItemCanBeNull] IEnumerable<object> a_args, [CallerMemberName] string a_member = null,
                   [CallerFilePath] [PathReference] string a_path = null, [CallerLineNumber] int a_lineNumber = 0);

      void LogInfo(string a_logLine, [CallerMemberName] string a_member = null, [CallerFilePath] [PathReference] string a_path = null,
                   [CallerLineNumber] int a_lineNumber = 0);

      void LogError(string a_format, [NotNull] [ItemCanBeNull] IEnumerable<object> a_args, [CallerMemberName] string a_member = null,
                    [CallerFilePath] [PathReference] string a_path = null, [CallerLineNumber] int a_lineNumber = 0);

      /// <summary>
      /// a_error is an optional text placed before the exception text.
      /// </summary>
      void LogException(Exception a_exception, string a_error = null, [CallerMemberName] string a_member = null,
                        [CallerFilePath] [PathReference] string a_path = null, [CallerLineNumber] int a_lineNumber = 0);

      void LogError(string a_logLine, [CallerMemberName] string a_member = null, [CallerFilePath] [PathReference] string a_path = null,
                    [CallerLineNumber] int a_lineNumber = 0);
   }

   /// <summary>
   /// Payload handed to NewLogEntry subscribers; the setters are internal, so only this assembly
   /// fills it.
   /// </summary>
   public class XP4TeamsLogEntry
   {
      public enum Severities
      {
         Information,
         Error
      }

      public enum Sources
      {
         TeamsConnection,
         XPhoneConnection,
         Synchronization
      }

      public Sources Source { get; internal set; }
      public Severities Severity { get; internal set; }

      public DateTimeOffset CreationTime { get; internal set; }

      public string Message { get; internal set; }
   }

   internal class Log : ILog
   {
      private readonly XP4TeamsLogEntry.Sources m_source;
      /// <summary>
      /// Static lock shared by every Log instance, so concurrent constructors cannot both see a
      /// null manager and each install one.
      /// </summary>
      private static object            m_loggerSync = new object();
      private          CALBEREL.Atlas.Log.IATLog  m_logger;

      public Log(XP4TeamsLogEntry.Sources a_source)
      {
         lock (m_loggerSync)
         {
            if (CALBEREL.Atlas.Log.ATLogManagerBase.Instance == null)
               CALBEREL.Atlas.Log.ATLogManagerBase.Instance = new CALBEREL.Atlas.Log.ATClientLogManagerUserRegistry();
         }
         // The client log is named after the source, e.g. "XP4Teams-TeamsConnection" for the Teams
         // source.
         m_logger = CALBEREL.Atlas.Log.ATLogFactory.GetOrCreateClientLog($"XP4Teams-{a_source}", CALBEREL.Atlas.Log.ATLogLevelCategory.Common);

         m_source = a_source;
      }

      /// <summary>
      /// Raised after each entry reaches the Atlas logger; it is not part of ILog, so listeners
      /// need the concrete Log.
      /// </summary>
      public event EventHandler<ATEventArg<XP4TeamsLogEntry>> NewLogEntry;

      public void LogInfo(string a_format, IEnumerable<object> a_args, string a_member, string a_path, int a_lineNumber)
      {
         // string.Format throws FormatException when placeholders outnumber the args, e.g. "{0}
         // {1}" with a single arg.
         var str = string.Format(a_format, a_args.ToArray());
         LogInfoInt(str, a_member, a_path, a_lineNumber);
      }

      public void LogInfo(string a_logLine, string a_member, string a_path, int a_lineNumber)
      {
         LogInfoInt(a_logLine, a_member, a_path, a_lineNumber);
      }

      private void LogInfoInt(string a_logLine, string a_member, string a_path, int a_lineNumber)
      {
         FireNewEntry(XP4TeamsLogEntry.Severities.Information, a_logLine, a_member, a_path, a_lineNumber);
      }

      public void LogError(string a_format, IEnumerable<object> a_args, string a_member, string a_path, int a_lineNumber)
      {
         var strLine = string.Format(a_format, a_args.ToArray());
         LogErrorInt(strLine, a_member, a_path, a_lineNumber);
      }

      public void LogException(Exception a_exception, string a_error, string a_member, string a_path,
                                int a_lineNumber)
      {
         // With a_error "Sync failed", the line reads "Sync failed Exception: " followed by the
         // exception's ToString text; without a_error only the "Exception: " part remains.
         var strLine = a_error != null ? $"{a_error} Exception: {a_exception}" : $"Exception: {a_exception}";
         LogErrorInt(strLine, a_member, a_path, a_lineNumber);
      }

      public void LogError(string a_logLine, string a_member, string a_path, int a_lineNumber)
      {
         LogErrorInt(a_logLine, a_member, a_path, a_lineNumber);
      }

      private void LogErrorInt(string a_logLine, string a_member, string a_path, int a_lineNumber)
      {
         FireNewEntry(XP4TeamsLogEntry.Severities.Error, a_logLine, a_member, a_path, a_lineNumber);
      }

      private void FireNewEntry(XP4TeamsLogEntry.Severities a_severity, string a_logLine, string a_member, string a_path, int a_lineNumber)
      {
         // Subscribers get strLogLine, which has the location appended; the Atlas logger gets
         // smartLog, prefixed by the source, and receives the location as separate arguments.
         var strLogLine = $"{a_logLine} in {a_path}:{a_member} at {a_lineNumber}";
         var smartLog = $"{m_source} - {a_logLine}";
#pragma warning disable CS0618 // Do not call obsolete methods
         // Errors go through ERROR at ATLogLevel.Information, and info lines go through INFO at
         // ATLogLevel.Debug.
         if (a_severity == XP4TeamsLogEntry.Severities.Error)
            m_logger.ERROR(smartLog, null, CALBEREL.Atlas.Log.ATLogLevel.Information, a_member, a_path, a_lineNumber);
         else
            m_logger.INFO(smartLog, null, CALBEREL.Atlas.Log.ATLogLevel.Debug, a_member, a_path, a_lineNumber);
#pragma warning restore CS0618 // Do not call obsolete methods
         // The null-conditional call skips the event when nobody subscribed; handlers run
         // synchronously on the thread that logged.
         NewLogEntry?.Invoke(this, new ATEventArg<XP4TeamsLogEntry>(
                               new XP4TeamsLogEntry()
                               {
                                  Source = m_source, Severity = a_severity, CreationTime = DateTimeOffset.Now,
                                  Message = strLogLine
                               }));
      }
   }
}
