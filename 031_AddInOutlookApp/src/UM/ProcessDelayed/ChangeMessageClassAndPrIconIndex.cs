using System;
using System.Runtime.InteropServices;
using AddInOutlookApp.Common;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace AddInOutlookApp.UM.ProcessDelayed
{
    /// <summary>
    /// Carries only strings, so the UI thread looks the item up itself instead of receiving a COM
    /// reference from another thread.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)] // set of data members that are stored sequentially 
    struct ChangeMessageClassAndPrIconIndexDto
    {
        // BStr is a pointer to a null terminated string
        [field: MarshalAs(UnmanagedType.BStr)]
        public string EntryId { get; private set; }

        // BStr is a pointer to a null terminated string
        [field: MarshalAs(UnmanagedType.BStr)]
        public string StoreId { get; private set; }

        // BStr is a pointer to a null terminated string
        [field: MarshalAs(UnmanagedType.BStr)]
        public string NewMessageClass { get; private set; }

        public ChangeMessageClassAndPrIconIndexDto(string a_entryId, string a_storeId, string a_newMessageClass) : this()
        {
            this.EntryId = a_entryId;
            this.StoreId = a_storeId;
            this.NewMessageClass = a_newMessageClass;
        }
    }

    //---------------

    internal class ChangeMessageClassAndPrIconIndex
    {
        private const string LogPrefix = "ChangeMessageClassAndPrIconIndex -";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Error(string a_msg)
        {
            this.Out_Log_Error?.Invoke(a_msg);
        }

        //------------
        public void In_Execute(IntPtr a_lParam)
        {
            NameSpace oNs = null;
            MailItem mailItem = null;
            PropertyAccessor pa = null;

            try
            {
                // Reference the Message properties according to the setup in the Ribbon Object
                var dto = (ChangeMessageClassAndPrIconIndexDto) Marshal.PtrToStructure(a_lParam, typeof(ChangeMessageClassAndPrIconIndexDto));
                // The pointer is freed right after copying, before anything can throw, so the
                // block does not leak on the error paths below.
                Marshal.FreeHGlobal(a_lParam);

                // Outlook COM Objects must always run on the same thread / appDomain
                // so getting a new Outlook Application Object is not possible
                oNs = AddinOutlookApp.AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                mailItem = oNs.GetItemFromID(dto.EntryId, dto.StoreId) as MailItem;

                if (mailItem == null)
                {
                    Fire_Out_Log_Error(LogPrefix + " MailItem not found for EntryId: '" + dto.EntryId + "'");
                    return;
                }

                // The message class and icon are changed together and persisted by one Save.
                mailItem.MessageClass = dto.NewMessageClass;
                
                // MAPI property tag for PR_ICON_INDEX, a PT_LONG, addressed through the
                // PropertyAccessor schema URL.
                const string PROFILETAG_PR_ICON_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x10800003";
                const Int32 OlIconNote = 0;

                pa = mailItem.PropertyAccessor;
                pa.SetProperty(PROFILETAG_PR_ICON_INDEX, OlIconNote);
                // Without Save neither the message class nor the icon change is persisted.
                mailItem.Save();
                
                Fire_Out_Log_Debug(LogPrefix + " successfully changed Property PR_ICON_INDEX");
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(oNs, mailItem, pa);
            }
        }
    }
}
