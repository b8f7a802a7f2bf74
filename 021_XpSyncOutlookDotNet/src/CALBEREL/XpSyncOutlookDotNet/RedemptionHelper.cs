/*
 * Reads calendar items through a Redemption COM bridge and uploads them to the server as one
 * appointment list. LoadAppointmentsAndSubmitToServer resolves a bridge ProgID that matches the
 * bitness of the executable registered for Outlook.Application, creates the bridge, opens a MAPI
 * session and fetches the items. It then hands them to CreateAppointmentsForServer, which filters
 * them by date, converts them, makes sure both server connections are open and sends the list.
 * When the shared sync form is visible, progress is shown on it, and ModSync.StopRequested can end
 * the item loop early. Every path through the load method ends in Dispose, which releases the
 * bridge at most once.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.OS;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using RedemptionCALBEREL;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CALBEREL.XpSyncOutlookDotNet
{
    internal class RedemptionHelper : IDisposable
    {
        /// <summary>
        /// Bridge instance created from m_comType; its late-bound methods do the session and item
        /// work, and Dispose releases it.
        /// </summary>
        private object m_redemptionComObject;
        /// <summary>
        /// Null when no bridge ProgID could be resolved, which makes the load return false before
        /// anything is created.
        /// </summary>
        private Type m_comType;
        private string m_moduleName = "RedemptionHelper";
        /// <summary>
        /// Created per upload and used to log the client version and read the user GUID.
        /// </summary>
        private ATContractWrapper<IATServiceBaseContract, IATServiceBaseCallbackContract> m_connectionstate = null;

        /// <summary>
        /// Set once every release step has succeeded, so the repeated Dispose calls from the load
        /// method's early exits and its finally block do nothing after the first.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Returns true only when the items were read and CreateAppointmentsForServer reported
        /// success; every other path, including a caught exception, logs and returns false.
        /// </summary>
        public bool LoadAppointmentsAndSubmitToServer()
        {
            // GetComType first resets m_comType to null, so a failed lookup is seen by the null
            // check below.
            GetComType();

            try
            {
                // If the comType is still null, no Redemption loader type could be resolved.
                // This is probably due to Redemption not being installed.
                if (m_comType == null)
                {
                    Log.Write.WARNING($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} WRN {"ComType is null"}");
                    return false;
                }

                // Create an instance of the specified type.
                // Note this creates an instance of the redemption add-in, not a
                // Redemption control)
                m_redemptionComObject = Activator.CreateInstance(m_comType);

                // A null instance means nothing can be invoked, so the method stops here without
                // opening a session.
                if (m_redemptionComObject == null)
                {
                    Log.Write.WARNING($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} WRN {"m_RedemptionComObject is null"}");
                    return false;
                }

                // The add-in object provides the CreateSession method which logs
                // on to a MAPI session.
                bool result = (bool)m_comType.InvokeMember("CreateSession", BindingFlags.InvokeMethod, null,
                    m_redemptionComObject, null);

                // If the login fails, then exit because there is no point continuing.
                if (result == false)
                {
                    Log.Write.WARNING($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} WRN {"CreateSession failed"}");
                    // The finally block calls Dispose again; the m_disposed flag makes that second
                    // call a no-op.
                    Dispose();
                    return false;
                }

                // Get all calendar items.
                object returnval = m_comType.InvokeMember("GetCalendarItems", BindingFlags.InvokeMethod, null, m_redemptionComObject, null);

                if (returnval == null)
                {
                    Log.Write.WARNING($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} WRN {"ReadAppointments failed"}");
                    Dispose();
                    return false;
                }

                // Anything other than a Redemption item collection is treated as a failed read.
                if (returnval is RDOItems r)
                {
                    // .Result blocks this thread until the asynchronous filtering and upload has
                    // finished; a false result falls through to the final return false.
                    if (CreateAppointmentsForServer(r).Result)
                    {
                        if (Marshal.IsComObject(r))
                        {
                            ATMarshalHelper.ReleaseComObjectSafe(r);
                        }

                        if (Marshal.IsComObject(returnval))
                        {
                            ATMarshalHelper.ReleaseComObjectSafe(returnval);
                        }

                        Dispose();

                        return true;
                    }
                }
                else
                {
                    Log.Write.WARNING($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} WRN {"ReadAppointments cast to RDOItems failed"}");
                    Dispose();
                    return false;
                }

            }
            catch (Exception exp)
            {
                Log.Write.ERROR($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} ERR {exp}");
            }
            finally
            {
                // Runs on every path, including the early returns above, so the bridge is always
                // released.
                Dispose();
            }

            // Reached when the upload reported failure or an exception was caught.
            return false;
        }

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (m_disposed)
                {
                    return;
                }

                Log.Write.INFO($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} INF {"Disposing RedemptionHelper"}");

                // Release the IDispatch reference to the thing we created.
                if (m_comType != null && m_redemptionComObject != null)
                {
                    // The bridge's own Dispose is invoked by late binding while the reference is
                    // still held; after the release below it could no longer be called.
                    m_comType.InvokeMember("Dispose", BindingFlags.InvokeMethod, null, m_redemptionComObject, null);
                }

                // Release the IDispatch reference to the Type object.
                if (m_redemptionComObject != null && Marshal.IsComObject(m_redemptionComObject))
                {
                    Marshal.ReleaseComObject(m_redemptionComObject);
                }

                if (m_comType != null && Marshal.IsComObject(m_comType))
                {
                    Marshal.ReleaseComObject(m_comType);
                }

                // Set only after every release succeeded; if one throws, the catch logs it, the
                // flag stays false and a later call tries again.
                m_disposed = true;
            }
            catch (Exception e)
            {
                Log.Write.ERROR($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} ERR {e}");
            }
        }

        /// <summary>
        /// Builds one list from the items that overlap the window from now to the sync horizon and
        /// sends it through the presence client. Returns false for null input, on the first item
        /// that fails or on any exception.
        /// </summary>
        private async Task<bool> CreateAppointmentsForServer(RDOItems a_rdoItems)
        {
            if (a_rdoItems == null)
            {
                return false;
            }

            var loadSuccessfull = true;
            try
            {
                m_connectionstate = ATContractWrapper<IATServiceBaseContract, IATServiceBaseCallbackContract>.Create(ModSync.ClientConnector.Unity, new ATServiceBaseCallbackContractWrapper());

                Log.Write.INFO($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} ClientVersion = {(int)m_connectionstate.ClientVersion}");

                var userGuid = m_connectionstate.UserInfo.Guid;
                var appointmentList = new CalendarAppointmentListData();
                // The window starts at the current UTC time, so appointments that ended earlier
                // fall outside it.
                var earliestUtc = DateTime.UtcNow;
                var latestUtc = ExchangeConversion.ExchangeMaxDate;

                // If SyncDays property is set with valid value, then the request will be appointments synchronized from earliestUtc to latestUtc
                if (ModSync.Config.SyncDays != Int32.MaxValue && ModSync.Config.SyncDays >= 0)
                {
                    latestUtc = earliestUtc + TimeSpan.FromDays(ModSync.Config.SyncDays);
                }

                appointmentList.SourceOrigin = "Outlook";
                appointmentList.SyncMethod = CalendarSyncMethod.Client;
                appointmentList.SyncSource = CalendarSyncSource.Outlook;
                appointmentList.Version = 1;
                appointmentList.UserGuid = userGuid;
                appointmentList.SyncStartTime = earliestUtc;
                appointmentList.SyncDays = ModSync.Config.SyncDays;

                appointmentList.ComplexAppointments = new System.Collections.Generic.List<CalendarSourceAppointment>();

                var itemCount = a_rdoItems.Count;

                var processedCount = 0;
                if (ModSync.SyncForm.Visible)
                {
                    // Form members are set through Invoke so that they change on the form's UI
                    // thread.
                    ModSync.SyncForm.Invoke(new MethodInvoker(() =>
                    {
                        ModSync.SyncForm.LblSync = ResX.RES_ReadOutlook;
                        // The maximum is the unfiltered item count, while the loop only steps
                        // through matches; the final update below fills the bar to this value.
                        ModSync.SyncForm.PgbMax = itemCount;
                        ModSync.SyncForm.PgbMin = 0;
                        ModSync.SyncForm.PgbStep = 1;
                    }));
                }

                // Matches items whose first date property is at or before the window end and whose
                // second is at or after the window start, OR-ed with a boolean property equal to
                // 1; items found through that flag term are still checked by the overlap test in
                // the loop.
                var filter = string.Format("\"{0}\" <= '{1:yyyy-MM-dd HH:mm:ss}' AND \"{2}\" >= '{3:yyyy-MM-dd HH:mm:ss}' OR \"{4}\" = 1",
                    "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/820D0040",
                    latestUtc,
                    "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/820E0040",
                    earliestUtc,
                    "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8223000B");

                // Important for performance. All enumerations are done by C# with late binding, this is slow.
                // The Find function evaluates the filter condition before the loop,
                // this means, that the comparisons are executed by Redemption, which is much faster.
                var appointment = (IRDOAppointmentItem)a_rdoItems.Find(filter);

                // Find and FindNext walk only the matching items, one COM object at a time.
                while (appointment != null)
                {
                    try
                    {
                        if (ModSync.StopRequested)
                        {
                            // A stop request leaves loadSuccessfull true, so the appointments
                            // collected so far are still sent.
                            break;
                        }

                        if (ModSync.SyncForm.Visible)
                        {
                            // processedCount counts visited matches, not all items in the
                            // collection.
                            ModSync.SyncForm.Invoke(new MethodInvoker(() =>
                                ModSync.SyncForm.PgbValue = ++processedCount));
                        }

                        var (startUtc, endUtc) = RedemptionConversion.CalculateClipUtc(appointment);
                        // Overlap test on the clipped range: with a window of now to now plus 14
                        // days, an item starting at now plus 20 days is skipped, and one ending an
                        // hour after now is kept.
                        if (startUtc <= latestUtc && endUtc >= earliestUtc)
                        {
                            var xpAppointment = RedemptionConversion.ConvertAppointment(appointment);
                            appointmentList.ComplexAppointments.Add(xpAppointment);

                            Log.Write.INFO($"{xpAppointment}");
                        }
                    }
                    catch (Exception exp)
                    {
                        loadSuccessfull = false;
                        Log.Write.ERROR($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} {exp}");

                        // One failed item stops the loop and blocks the upload below, but the
                        // connection steps still run.
                        break; // do not try the other items
                    }
                    finally
                    {
                        // Runs before break leaves the loop, so the current item is released on
                        // every path.
                        ATMarshalHelper.ReleaseComObjectSafe(appointment);
                    }
                    // FindNext returns null after the last match, which ends the loop.
                    appointment = (IRDOAppointmentItem)a_rdoItems.FindNext();
                }

                // Connections are checked after the slow item read, right before sending.
                if (!ModSync.Connected())
                {
                    Log.Write.INFO("Not connected => Open connection");
                    ModSync.ClientConnector = await ModSync.ConnectClient(false).ContinueWithThreadPool(false);
                    Log.Write.INFO($"Connection opened => Connection.State = {ModSync.ClientConnector.State}");
                }

                if (!ModSync.UserPresenceClient.IsConnected)
                {
                    Log.Write.INFO("UserPresence not connected => Reconnect");
                    await ModSync.ReconnectUserPresence().ContinueWithThreadPool(false);
                    Log.Write.INFO("UserPresence reconnected.");
                }

                try
                {
                    // Clients below Version_83 also get a flattened Appointments list made by
                    // splitting the complex appointments over the same window; if splitting fails
                    // it is only logged, and the complex list is still sent.
                    if ((int)ModSync.ClientConnector.ConnectionStateInfo.ClientVersion < (int)ATClientVersionInfo.Version_83)
                    {
                        Log.Write.INFO($"Protocol version is {ModSync.ClientConnector.ConnectionStateInfo.ClientVersion}. Include legacy appointment format.");

                        appointmentList.Appointments =
                            CalendarSourceAppointmentSplitter.TrySplit(appointmentList.ComplexAppointments, earliestUtc,
                                latestUtc, true, true);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write.ERROR($"Conversion into legacy appointment format failed: {ex}");
                }

                // Sent only when no item or setup step failed.
                if (loadSuccessfull)
                {
                    ModSync.UserPresenceClient.UpdateAppointments2(appointmentList);
                }

                if (ModSync.SyncForm.Visible)
                {
                    // Sets the bar to its maximum, because the loop may have counted fewer matches
                    // than itemCount.
                    ModSync.SyncForm.Invoke(new MethodInvoker(() => { ModSync.SyncForm.PgbValue = itemCount; }));
                }
            }
            catch (Exception exp)
            {
                loadSuccessfull = false;
                Log.Write.ERROR($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} ERR {exp}");
            }
            finally
            {
                // The collection is released on every path once the null check has passed.
                ATMarshalHelper.ReleaseComObjectSafe(a_rdoItems);
            }

            return loadSuccessfull;
        }


        // CoCreateInstance parameter
        [Flags]
        public enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_INPROC_HANDLER = 0x2,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_INPROC_SERVER16 = 0x8,
            CLSCTX_REMOTE_SERVER = 0x10,
            CLSCTX_INPROC_HANDLER16 = 0x20,
            CLSCTX_RESERVED1 = 0x40,
            CLSCTX_RESERVED2 = 0x80,
            CLSCTX_RESERVED3 = 0x100,
            CLSCTX_RESERVED4 = 0x200,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400,
            CLSCTX_RESERVED5 = 0x800,
            CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,
            CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,
            CLSCTX_NO_FAILURE_LOG = 0x4000,
            CLSCTX_DISABLE_AAA = 0x8000,
            CLSCTX_ENABLE_AAA = 0x10000,
            CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,
            /// <summary>
            /// GetComType tests these two activation bits to choose the 32-bit or 64-bit bridge.
            /// </summary>
            CLSCTX_ACTIVATE_32_BIT_SERVER = 0x40000,
            CLSCTX_ACTIVATE_64_BIT_SERVER = 0x80000,

            /// <summary>
            /// Combined masks built from the single-bit flags above.
            /// </summary>
            CLSCTX_INPROC = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER,
            CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
            CLSCTX_ALL = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER
        }

        /// <summary>
        /// Each branch tests its own bit; GetContextForImageFileType sets at most one of them, so
        /// at most one ProgID is tried. An unknown executable type, or a ProgID that is not
        /// registered, leaves m_comType null.
        /// </summary>
        private void GetComType()
        {
            m_comType = null;
            try
            {
                var context = GetContextForImageFileType("Outlook.Application");
                if (context.HasFlag(CLSCTX.CLSCTX_ACTIVATE_32_BIT_SERVER))
                {
                    Log.Write.INFO($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} INF {"Outlook has 32 Bit, Type to load: RedemptionLoader32.ComBridge"}");
                    m_comType = Type.GetTypeFromProgID("RedemptionLoader32.ComBridge");
                }
                if (context.HasFlag(CLSCTX.CLSCTX_ACTIVATE_64_BIT_SERVER))
                {
                    Log.Write.INFO($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} INF {"Outlook has 64 Bit, Type to load: RedemptionLoader64.ComBridge"}");
                    m_comType = Type.GetTypeFromProgID("RedemptionLoader64.ComBridge");
                }
            }
            catch (Exception exp)
            {
                Log.Write.ERROR($"{m_moduleName}.{MethodBase.GetCurrentMethod().Name} ERR {exp}");
            }
        }

        /// <summary>
        /// Starts from CLSCTX_LOCAL_SERVER and adds the activation bit that matches the
        /// executable's PE type; for example, i386 gives 0x4 | 0x40000 = 0x40004. Other types
        /// return CLSCTX_LOCAL_SERVER alone, which neither bitness test matches.
        /// </summary>
        private static CLSCTX GetContextForImageFileType(string progId)
        {
            var context = CLSCTX.CLSCTX_LOCAL_SERVER;
            switch (PEInspector.GetEXETypeByProgId(progId))
            {
                case PEType.i386:
                    context |= CLSCTX.CLSCTX_ACTIVATE_32_BIT_SERVER;
                    break;
                case PEType.x64:
                    context |= CLSCTX.CLSCTX_ACTIVATE_64_BIT_SERVER;
                    break;
                default:
                    // use default and leave as is
                    break;
            }

            return context;
        }
    }
}
