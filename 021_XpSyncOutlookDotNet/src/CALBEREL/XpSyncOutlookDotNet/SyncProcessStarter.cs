/*
 * Builds, without starting, a Process for the Outlook sync executable. Registry settings are tried
 * first: the configured command line receives a -sd=<days> argument followed by any extra
 * arguments. When only extra arguments are configured, the bitness-specific default executable is
 * used in its place. When the registry yields nothing usable, a default executable is prepared
 * with just the day count as its argument. Neither path uses shell execution, and the process runs
 * without a window unless the extra arguments contain the long debug-attach switch.
 */
using System;
using System.Diagnostics;

using CALBEREL.AddIn.Outlook.Common;

namespace CALBEREL.XpSyncOutlookDotNet
{
    public class SyncProcessStarter : SyncProcessRegistry
    {
        #region constants

        public const string DebugAttachArgLong = @"-debug_attach";
        public const string DebugAttachArgShort = @"-da";

        #endregion

        #region properties

        protected SyncProcessStarter() { }

        protected static SyncProcessRegistry GetProcessRegistry()
        {
            return SyncProcessRegistry.GetXpSyncValues();
        }

        #endregion

        #region methods

        public static Process CreateProcess(OutlookBitnesses bitness, int nSyncDays)
        {
            // Day counts below one are raised to one, e.g. 0 or -5 become 1.
            if (nSyncDays < 1)
            {
                nSyncDays = 1;
            }

            Process process = CreateProcess(GetProcessRegistry(), bitness, nSyncDays);
            if (process != null)
            {
                return process;
            }

            return CreateDefaultProcess(bitness, nSyncDays);
        }

        /// <summary>
        /// Returns null when the registry gave neither value or the executable cannot be resolved,
        /// so CreateProcess falls back to the default process.
        /// </summary>
        protected static Process CreateProcess(SyncProcessRegistry processRegistry, OutlookBitnesses bitness, int nSyncDays)
        {
            if (processRegistry == null)
            {
                return null;
            }
            if (!processRegistry.HasValue)
            {
                return null;
            }

            string exeName = null;
            string commandLineArguments = null;
            bool createNoWindow = true;

            try
            {
                exeName = processRegistry.CommandLine;
                // Only AdditionalArgs was configured, so the extra arguments are applied to the
                // default executable for this bitness.
                if (String.IsNullOrEmpty(exeName))
                {
                    exeName = GetDefaultProcessName(bitness);
                    if (String.IsNullOrEmpty(exeName))
                    {
                        return null;
                    }
                }

                string additionalArgs = processRegistry.AdditionalArgs;
                if (String.IsNullOrEmpty(additionalArgs))
                {
                    commandLineArguments = $"-sd={nSyncDays}";
                }
                else
                {
                    // commandLineArguments is still null here, so the concatenation yields just
                    // the new text; e.g. 7 days with extra arguments "-v" gives "-sd=7 -v".
                    commandLineArguments += $"-sd={nSyncDays} {additionalArgs}";
                    // Contains is a plain substring match, so the window is shown whenever the
                    // long switch text appears anywhere in the arguments.
                    if (commandLineArguments.Contains(DebugAttachArgLong))
                    {
                        createNoWindow = false;
                    }
                }

                Logger.INFO($"Try create process using {exeName} {commandLineArguments}...");
                // Only the Process object is created; starting it is left to the caller.
                return new Process
                {
                    StartInfo = new ProcessStartInfo(exeName, commandLineArguments)
                    {
                        UseShellExecute = false, CreateNoWindow = createNoWindow
                    }
                };
            }
            catch (Exception x)
            {
                Logger.WARNING($"Create process using {exeName} {commandLineArguments} failed.");
                Logger.WARNING(x);
            }

            return null;
        }

        protected static Process CreateDefaultProcess(OutlookBitnesses bitness, int a_syncDays)
        {
            try
            {
                string exeName = GetDefaultProcessName(bitness);
                if (String.IsNullOrEmpty(exeName))
                {
                    return null;
                }
                // The default executable gets the bare day count, e.g. "7", without the -sd=
                // prefix used for registry-configured processes.
                return new Process
                {
                    StartInfo = new ProcessStartInfo(exeName, a_syncDays.ToString())
                    {
                        UseShellExecute = false, CreateNoWindow = true
                    }
                };
            }
            catch (Exception x)
            {
                Logger.ERROR(x);
            }

            return null;
        }

        /// <summary>
        /// Maps x86 and x64 to file names without a directory; any other bitness yields null, which
        /// makes both callers return null as well.
        /// </summary>
        protected static string GetDefaultProcessName(OutlookBitnesses bitness)
        {
            string rv = null;
            try
            {
                switch (bitness)
                {
                    case OutlookBitnesses.x86:
                    {
                        rv = @"XpSyncOutlookRedemption32.exe";
                        break;
                    }
                    case OutlookBitnesses.x64:
                    {
                        rv = @"XpSyncOutlookRedemption64.exe";
                        break;
                    }
                    default:
                    {
                        return null;
                    }
                }
                return rv;
            }
            catch (Exception x)
            {
                Logger.ERROR(x);
            }

            return null;
        }

        #endregion

        #region singleton

        protected static readonly object s_sync = new object();

        #endregion
    }
}
