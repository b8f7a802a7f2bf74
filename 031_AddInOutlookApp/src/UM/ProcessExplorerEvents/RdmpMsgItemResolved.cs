using System;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents
{
    /// <summary>
    /// Find XP-PR1= field in XpCallerData for this message.
    /// </summary>
    /// <remarks>
    /// There are 3 cases when we don't need to resolve voicemail (only read fields from rdmp message props):
    /// 1.   XPhone Admin with CallerResolve off and SenderResolv ON
    /// 2.   XpCallerData contains ClientScreenPop field (XP_FindReceivedCaller)
    /// 3.   If GetNameFromCachedAvatarData
    ///
    /// XPhone Admin has next registry settings: CallerResolve == off and SenderResolv ON => perform sender resolve.
    /// !!! There is a possibility after restart of Outlook, when we process incoming mail again.
    ///     No way to detect that it was processed.
    /// </remarks>
    class RdmpMsgItemResolved
    {
        private const string LogPrefix = "RdmpMsgItemResolved - ";
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        private void Fire_Out_Log_Error(string a_msg) { Out_Log_Error?.Invoke(a_msg); }
        private void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug?.Invoke(a_msg); }

        public event Action<bool> Out_IsResolved;

        public void In_Execute(object a_rdmpMsgItem)
        {
            object rdmpUtils = null;
            object rdmpFields = null;
            object mapiObject = null;
            NameSpace olSession = null;

            // initial value is important. Normally the message if resolved or a issue ocurred. In this cases we don't need a resolving for this message
            bool isResolved = false;

            try
            {
                olSession = AddinOutlookApp.AddinModule.CurrentInstance.OutlookApp.Session;
                if (!Redemption.Try_MAPIUtils_Create(
                    olSession.MAPIOBJECT,
                    x => rdmpUtils = x,
                    ex => Fire_Out_Log_Error($"{LogPrefix}Try_MAPIUtils_Create Exception: {ex}")))
                {
                    return;
                }

                if (!Redemption.Try_MessageItem_GetMAPIObject(a_rdmpMsgItem,
                                                             x=>mapiObject =x,
                                                             ex=>Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetMAPIObject Exception: {ex}")))
                {
                    return;
                }

                object propTagObj = null;
                if (!Redemption.Try_MAPIUtils_GetIDsFromNames(rdmpUtils,
                                                              mapiObject,
                                                              "{00020329-0000-0000-C000-000000000046}",
                                                              "XpCallerData",
                                                              x=> propTagObj=x,
                                                              ex=>Fire_Out_Log_Error($"{LogPrefix} Try_MAPIUtils_GetIDsFromNames Exception: {ex}")))
                {
                    return;
                }
                if (propTagObj == null)
                {
                    return;
                }
                int propTag = 0;
                // The tag may come back as a boxed number of any type, so it is converted through
                // its string form.
                if (!int.TryParse(propTagObj.ToString(), out propTag))
                {
                    Fire_Out_Log_Error($"{LogPrefix} failed to parse '{propTagObj}'");
                    return;
                }
                // Sets the low type bits of the returned tag, for example 0x80120000 becomes
                // 0x8012001E.
                propTag = propTag | 0x0000001e;

                if (!Redemption.Try_MessageItem_GetFields(a_rdmpMsgItem,
                                                        propTag,
                                                        x=>rdmpFields =x,
                                                        ex=>Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetFields Exception: {ex}")))
                {
                    return;
                }
                if (rdmpFields == null)
                {
                    return;
                }
                string fieldsString = rdmpFields.ToString();

                // Either marker in the field text means the caller was already resolved; the
                // comparison is case-sensitive.
                isResolved = fieldsString.Contains("[Recipient") || fieldsString.Contains("XP_CALLERFIND");
                if (isResolved)
                {
                    Fire_Out_Log_Debug($"{LogPrefix}Skip ResolveSender: already resolved (client, XpCallerData)");
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(new object[]
                {
                    rdmpUtils,
                    rdmpFields,
                    mapiObject,
                    olSession
                });

                // Raised in finally, so every call reports exactly once, even after an early
                // return or an exception.
                Out_IsResolved?.Invoke(isResolved);
            }
        }
    }
}
