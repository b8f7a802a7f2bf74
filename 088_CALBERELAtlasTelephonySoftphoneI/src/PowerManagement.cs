/*
 * Keeps Windows from going to standby while a call is off hook or while work is running, by
 * holding kernel32 power requests. Init creates two request handles the first time a Set call
 * needs them: the off-hook one is held as system-required and the execution one as
 * execution-required. Each handle has an active flag, so repeated Set calls issue one
 * PowerSetRequest and Reset calls only clear what was set. The Flags property decides which
 * protections may be set, and it clears any protection that gets disabled. Dispose or the
 * finalizer clears both requests and closes both handles; native failures are logged and not
 * thrown.
 */
namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Log;

    /// <summary>
    /// This class can be used to prevent device standby.
    /// </summary>
    internal sealed class PowerManagement : IDisposable
    {
        /// <summary>
        /// Attributes.
        /// </summary>
        #region Attributes

        /// <summary>
        /// Log.
        /// </summary>
        private readonly IATLog Log;

        #endregion


        /// <summary>
        /// Native methods.
        /// </summary>
        #region Nested Classes

        private static class NativeMethods
        {
            #region Constants

            /// <summary>
            /// Value written to POWER_REQUEST_CONTEXT.Version by Init.
            /// </summary>
            public const Int32 POWER_REQUEST_CONTEXT_VERSION = 0;

            /// <summary>
            /// Tells PowerCreateRequest that SimpleReasonString carries the reason text; Init uses
            /// this form for both requests.
            /// </summary>
            public const Int32 POWER_REQUEST_CONTEXT_SIMPLE_STRING = 0x1;

            public const Int32 POWER_REQUEST_CONTEXT_DETAILED_STRING = 0x2;

            #endregion


            #region Enumerators

            /// <summary>
            /// POWER_REQUEST_TYPE
            /// </summary>
            public enum PowerRequestType
            {
                PowerRequestDisplayRequired = 0,

                /// <summary>
                /// Request type used for the off-hook protection (OffHookType).
                /// </summary>
                PowerRequestSystemRequired = 1,

                PowerRequestAwayModeRequired = 2,

                /// <summary>
                /// Request type used for the execution protection (ExecutionType).
                /// </summary>
                PowerRequestExecutionRequired = 3
            }

            #endregion


            #region Structures

            /// <summary>
            /// POWER_REQUEST_CONTEXT
            /// </summary>
            /// <remarks>
            /// https://msdn.microsoft.com/en-us/library/windows/desktop/dd405508.aspx
            /// </remarks>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct POWER_REQUEST_CONTEXT
            {
                public UInt32 Version;

                public UInt32 Flags;

                /// <summary>
                /// Marshalled as a pointer to a UTF-16 string, consistent with CharSet.Unicode on
                /// the struct.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string SimpleReasonString;
            }

            #endregion


            #region Functions

            /// <summary>
            /// https://msdn.microsoft.com/en-us/library/windows/desktop/dd405509.aspx
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "PowerCreateRequest")]
            public static extern IntPtr PowerCreateRequest(ref POWER_REQUEST_CONTEXT Context);

            /// <summary>
            /// https://msdn.microsoft.com/en-us/library/windows/desktop/dd405510.aspx
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "PowerSetRequest")]
            public static extern bool PowerSetRequest(IntPtr PowerRequestHandle, PowerRequestType RequestType);

            /// <summary>
            /// https://msdn.microsoft.com/en-us/library/windows/desktop/dd405507.aspx
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "PowerClearRequest")]
            public static extern bool PowerClearRequest(IntPtr PowerRequestHandle, PowerRequestType RequestType);

            /// <summary>
            /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724211.aspx
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "CloseHandle")]
            public static extern bool CloseHandle(IntPtr hHandle);

            #endregion
        }

        #endregion


        /// <summary>
        /// PowerManagement methods.
        /// </summary>
        #region Public Method

        public bool SetOffHook()
        {
            // Returns true if the off-hook request is already active or is set now, and false if
            // EnableOffHook is not in Flags or setup fails.
            return this.ProtectStandby(ref this.m_powerRequestOffHook, ref this.m_offHookActive, OffHookType,
                PowerFlags.EnableOffHook);
        }

        /// <summary>
        /// Clears the off-hook request only when it is active; the active flag drops even if the
        /// clear fails.
        /// </summary>
        public void ResetOffHook()
        {
            this.ResetStandby(ref this.m_powerRequestOffHook, ref this.m_offHookActive, OffHookType);
        }

        /// <summary>
        /// Clears both requests but leaves the handles open, so later Set calls reuse them without
        /// creating new ones.
        /// </summary>
        public void Reset()
        {
            this.ResetOffHook();
            this.ResetExecution();
        }

        /// <summary>
        /// Same path as SetOffHook, using the execution handle, its flag and the EnableExecution
        /// bit.
        /// </summary>
        public bool SetExecution()
        {
            return ProtectStandby(ref this.m_powerRequestExecution, ref this.m_executionActive, ExecutionType,
                PowerFlags.EnableExecution);
        }

        public void ResetExecution()
        {
            this.ResetStandby(ref this.m_powerRequestExecution, ref this.m_executionActive, ExecutionType);
        }

        #endregion



        /// <summary>
        /// PowerManagement methods.
        /// </summary>
        #region Private Methods

        private bool Init()
        {
            // After Dispose no handles are recreated, so ProtectStandby returns false for every
            // Set call.
            if (this.m_disposed)
            {
                return false;
            }

            // A configuration switch turns the whole feature off; Set calls then return false.
            if (ConfigInternal.DisableHardwareDevices)
            {
                return false;
            }

            try
            {
                // Each handle is created once and then reused. If an earlier call made the
                // off-hook handle but the execution handle failed, the next call retries only the
                // execution one.
                if (this.m_powerRequestOffHook == IntPtr.Zero)
                {
                    NativeMethods.POWER_REQUEST_CONTEXT context;
                    context.Flags = (UInt32)NativeMethods.POWER_REQUEST_CONTEXT_SIMPLE_STRING;
                    context.Version = NativeMethods.POWER_REQUEST_CONTEXT_VERSION;
                    context.SimpleReasonString = "Standby suppressed by CALBEREL Softphone (OffHook)";
                    this.m_powerRequestOffHook = NativeMethods.PowerCreateRequest(ref context);
                    if (this.m_powerRequestOffHook == IntPtr.Zero)
                    {
                        // GetLastWin32Error is meaningful here because the import sets
                        // SetLastError = true; an error code of 0 leaves the inner exception null.
                        Int32 err = Marshal.GetLastWin32Error();
                        Exception ex = null;
                        if (err != 0)
                        {
                            ex = new Win32Exception(err);
                        }
                        // Caught below and logged, so Init returns false instead of throwing.
                        throw new ApplicationException("PowerCreateRequest failed", ex);
                    }
                }
                // Both handles are made even when only one protection is asked for. A failure on
                // either makes Init return false, which blocks the other protection too.
                if (this.m_powerRequestExecution == IntPtr.Zero)
                {
                    NativeMethods.POWER_REQUEST_CONTEXT context;
                    context.Flags = (UInt32)NativeMethods.POWER_REQUEST_CONTEXT_SIMPLE_STRING;
                    context.Version = NativeMethods.POWER_REQUEST_CONTEXT_VERSION;
                    context.SimpleReasonString = "Standby suppressed by CALBEREL Softphone (Execution)";
                    this.m_powerRequestExecution = NativeMethods.PowerCreateRequest(ref context);
                    if (this.m_powerRequestExecution == IntPtr.Zero)
                    {
                        Int32 err = Marshal.GetLastWin32Error();
                        Exception ex = null;
                        if (err != 0)
                        {
                            ex = new Win32Exception(err);
                        }
                        throw new ApplicationException("PowerCreateRequest failed", ex);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                this.Log.ERROR(e);
            }
            return false;
        }

        private void Deinit()
        {
            try
            {
                if (this.m_powerRequestOffHook != IntPtr.Zero)
                {
                    // The field is zeroed before CloseHandle, so the same handle is never closed
                    // twice and a later Init would create a new one.
                    IntPtr requestCopy = this.m_powerRequestOffHook;
                    this.m_powerRequestOffHook = IntPtr.Zero;
                    NativeMethods.CloseHandle(requestCopy);
                }
            }
            catch
            {
            }

            // A separate try means a failure on the first handle does not skip closing the second.
            try
            {
                if (this.m_powerRequestExecution != IntPtr.Zero)
                {
                    IntPtr requestCopy = this.m_powerRequestExecution;
                    this.m_powerRequestExecution = IntPtr.Zero;
                    NativeMethods.CloseHandle(requestCopy);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shared by both protections: the ref parameters let one body update whichever handle and
        /// active-flag pair the caller passes in.
        /// </summary>
        private bool ProtectStandby(ref IntPtr a_request, ref Boolean a_active, NativeMethods.PowerRequestType a_type,
            PowerFlags a_flag)
        {
            try
            {
                // No count is kept, so two Set calls followed by one Reset call leave the request
                // cleared.
                if (a_active)
                {
                    return true;
                }

                // The flag is checked before Init, so a disabled protection never causes handles
                // to be created.
                if ((this.m_flags & a_flag) == 0)
                {
                    return false;
                }

                // Init can succeed while this particular handle is still zero only in unusual
                // states, so the handle is checked again before use.
                if (!this.Init() || (a_request == IntPtr.Zero))
                {
                    return false;
                }

                Log.TRACE("PowerSetRequest pending: {0}", a_type);

                if (NativeMethods.PowerSetRequest(a_request, a_type) == false)
                {
                    Int32 err = Marshal.GetLastWin32Error();
                    Exception ex = null;
                    if (err != 0)
                    {
                        ex = new Win32Exception(err);
                    }
                    throw new ApplicationException("PowerSetRequest failed", ex);
                }

                Log.TRACE("PowerSetRequest succeeded: {0}", a_type);

                // Marked active only after PowerSetRequest succeeds; on any failure it stays false
                // and the next call tries again.
                a_active = true;
                return true;
            }
            catch (Exception e)
            {
                this.Log.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// The counterpart of ProtectStandby: it calls PowerClearRequest only when the pair is
        /// active and its handle exists.
        /// </summary>
        private void ResetStandby(ref IntPtr a_request, ref Boolean a_active, NativeMethods.PowerRequestType a_type)
        {
            try
            {
                if (!a_active || (a_request == IntPtr.Zero))
                {
                    return;
                }

                Log.TRACE("PowerClearRequest pending: {0}", a_type);

                if (NativeMethods.PowerClearRequest(a_request, a_type) == false)
                {
                    Int32 err = Marshal.GetLastWin32Error();
                    Exception ex = null;
                    if (err != 0)
                    {
                        ex = new Win32Exception(err);
                    }
                    throw new ApplicationException("PowerClearRequest failed", ex);
                }

                Log.TRACE("PowerClearRequest succeeded: {0}", a_type);
            }
            catch (Exception e)
            {
                this.Log.ERROR(e);
            }
            finally
            {
                // Runs even when the clear fails or throws, so the next Set call issues a fresh
                // PowerSetRequest instead of assuming the request is still held.
                a_active = false;
            }
        }

        #endregion


        /// <summary>
        /// PowerManagement constructor.
        /// </summary>
        #region Constructors / Destructors

        /// <summary>
        /// PowerManagement constructor.
        /// </summary>
        public PowerManagement(IATLog a_log)
        {
            // The verified logger is kept for the object's lifetime; every native failure is
            // routed to it.
            this.Log = ATLogVerifier.Verify(a_log);
        }

        /// <summary>
        /// PowerManagement destructor.
        /// </summary>
        ~PowerManagement()
        {
            // Runs the same cleanup as Dispose when Dispose was never called.
            this.Dispose(false);
        }

        #endregion


        /// <summary>
        /// IDisposable interface.
        /// </summary>
        #region IDisposable Interface

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean a_disposing)
        {
            if (!this.m_disposed)
            {
                // Set before cleanup, so Init refuses to recreate handles during or after
                // disposal, and a second Dispose does nothing.
                this.m_disposed = true;
                // Requests are cleared while their handles are still open; Deinit then closes the
                // handles.
                this.Reset();
                this.Deinit();
            }
        }
        #endregion


        #region Public Properties


        /// <summary>
        /// Enabled standby protections.
        /// </summary>
        public PowerFlags Flags
        {
            get
            {
                return this.m_flags;
            }
            set
            {
                // Assigning the current value does nothing.
                if (value == this.m_flags)
                {
                    return;
                }
                this.m_flags = value;
                // Removing a bit clears the matching request at once, while adding a bit sets
                // nothing until the next Set call. For example, going from
                // EnableOffHook|EnableExecution to EnableExecution clears only the off-hook
                // request.
                if ((this.m_flags & PowerFlags.EnableOffHook) == 0)
                {
                    this.ResetOffHook();
                }
                if ((this.m_flags & PowerFlags.EnableExecution) == 0)
                {
                    this.ResetExecution();
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Power request type that SetExecution and ResetExecution pass through.
        /// </summary>
        private const NativeMethods.PowerRequestType ExecutionType = NativeMethods.PowerRequestType.PowerRequestExecutionRequired;
        /// <summary>
        /// The off-hook protection uses the system-required type.
        /// </summary>
        private const NativeMethods.PowerRequestType OffHookType = NativeMethods.PowerRequestType.PowerRequestSystemRequired;

        /// <summary>
        /// Once true, Init returns false and Dispose does nothing.
        /// </summary>
        private Boolean m_disposed;

        /// <summary>
        /// Zero until Init creates the handle, and zero again after Deinit closes it.
        /// </summary>
        private IntPtr m_powerRequestOffHook;

        private IntPtr m_powerRequestExecution;

        /// <summary>
        /// Starts with no bits set, so every Set call returns false until Flags enables a
        /// protection.
        /// </summary>
        private PowerFlags m_flags;

        /// <summary>
        /// True only between a successful PowerSetRequest and the next ResetStandby on the off-hook
        /// handle.
        /// </summary>
        private bool m_offHookActive = false;

        private bool m_executionActive = false;

        #endregion


    }



}
