/*
 * Exposes the group-ware sync interface to COM clients and passes each call on to the static
 * ModSync, so every instance shares one sync state. Start and Unadvise run their work on new
 * threads. The base class counts live instances and locks the COM server while any exist.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.XPhoneConnector;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;


namespace CALBEREL.XpSyncOutlookDotNet
{
    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so COM callers reach this class only
    /// through IC4BGroupWareSync; the Guid matches the one the class factory accepts.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E03B02F1-8835-49CC-1111-C21F2BF71111")]
    [ProgId("XpSyncOutlook.CAppSync")]
    [ComVisible(true)]
    public class CAppSync : ReferenceCountedObject, CALBEREL.Atlas.XPhoneConnector.IC4BGroupWareSync
{ 
        private string _moduleName = "CAppSync";


        public bool Start([In] EnCALBERELGroupWareSyncFlags a_flags, [In] Object a_options)
        {
            try
            {
                // The sync runs on its own STA thread so Start returns at once; true is returned
                // even when creating or starting the thread throws.
                Thread t = new Thread(() => ModSync.StartSync(a_flags, a_options, true));
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} ERR {ex}");
            }
            return true;
        }

        public void Stop([In] Object a_options)
        {
            try
            {
                ModSync.StopSync(a_options);
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} ERR {ex}");
            }
        }

        public Boolean IsStarted
        {
            get
            {
                return ModSync.IsSyncRunning;
            }
        }


        public int Advise([In] IC4BGroupWareSyncEvents a_events)
        {
            // Handed back as the cookie when AddClient throws.
            const int _cookie = 0;
            try
            {
                return ModSync.AddClient(a_events);
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
            return _cookie; 
        }

        public void Unadvise([In] int a_cookie)
        {
            try
            {
                // Removal runs on a separate thread, so Unadvise returns before the client has
                // actually been removed.
                Thread t = new Thread(() => ModSync.RemoveClient(a_cookie));
                t.Start();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
        }

        public EnCALBERELGroupWareSyncFlags Update([In] EnCALBERELGroupWareSyncFlags a_flagsAdd, [In] EnCALBERELGroupWareSyncFlags a_flagsRemove, [In] Object a_options)
        {
            // Neither flag set is applied; the result is always Empty.
            return EnCALBERELGroupWareSyncFlags.Empty;
        }

        public void GetInfo([In,Out] ref EnCALBERELGroupWareSync a_client, [In,Out] ref string a_name, [In,Out] ref string a_description)
        {
        }
            

    }
}
