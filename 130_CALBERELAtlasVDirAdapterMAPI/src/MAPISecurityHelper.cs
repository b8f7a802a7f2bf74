/*
 * Reads the Windows SID of a VDPrincipal without letting exceptions escape. GetWindowsUserSidSafe
 * returns null for a null principal, or when reading WindowsUserSid throws. In the throwing case
 * it logs a warning holding the exception and the account name and SID string that
 * tryGetSSDLAndName takes from the first Atlas user identity it finds. logw writes nothing without
 * both a logger and a message.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.DirectoryServices;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// セキュリティ操作ヘルパー
    /// </summary>
    /// <remarks>※オブジェクトは作らないけどメソッドは多分今後ずっと増える・・・</remarks>
    public class MAPISecurityHelper
    {
        /// <summary>
        /// VDPrincipalからSecurityIdentifier型のインスタンスを得る
        /// </summary>
        /// <param name="a_principal">通常のSIDからSDDL＋ユーザー名のSIDに変換したものが入っているかもしれない可能性のあるVDPrincipalインスタンス</param>
        /// <param name="a_logger">ロガー</param>
        /// <returns>彼のユーザーを示すSecurityIdentifierオブジェクト．取得できなければnull</returns>
        public static SecurityIdentifier GetWindowsUserSidSafe(VDPrincipal a_principal, IATLoggingEx a_logger)
        {
            if (null == a_principal)
            {
                return null;
            }

            SecurityIdentifier ret = null;
            string logmsg;
            string ssdl;

            try
            {
                // This property read is the only step inside the try, so any exception it raises
                // becomes a null result plus a warning.
                ret = a_principal.WindowsUserSid;
            }
            catch (Exception ex)
            {
                ret = null;
                // SDDLSID化した場合はエラー出るみたいだけど、代わりにある程度のトレースは残しておくことにした
                // 具体的にはアカウント名と方とSSDL文字列
                ssdl = tryGetSSDLAndName(a_principal);
                // Both the full exception text and the identity summary go into one message, and
                // the summary is "" when no Atlas user identity is found.
                logmsg = string.Format("Exception ({0}) caught, trying to get WindowsUserSid({1})", ex.ToString(), ssdl);
                logw(a_logger, "MAPISecurityHelper.GetWindowsUserSid", logmsg);
            }

            return ret;
        }

        /// <summary>
        /// VDPrincipalからマスタユーザーインスタンス(ATUserSerial)を得てアカウント名とSSDL文字列を得る
        /// </summary>
        /// <param name="a_principal"></param>
        /// <returns></returns>
        private static string tryGetSSDLAndName(VDPrincipal a_principal)
        {
            if (null == a_principal)
            {
                return "";
            }

            // A null identity list gives the same empty summary as a null principal.
            List<IVDIdentity> identities = a_principal.Identities;
            if (null == identities)
            {
                return "";
            }

            string accountName;
            string ssdl;

            foreach (IVDIdentity id in identities)
            {
                // Identities of any other type are skipped, because only this type carries an
                // Atlas user.
                VDAtlasUserIdentity atlasId = id as VDAtlasUserIdentity;
                if (atlasId == null)
                {
                    // マスタ情報格納しているのはこれだけだけど、違うIDであるように見える
                    continue;
                }

                ATUserSerial user = atlasId.AtlasUser;
                if (user == null)
                {
                    continue;
                }
                accountName = user.AccountName;
                ssdl = user.WindowsSid;

                // Null values are written as the word "null", so the log shows which field was
                // missing.
                if (accountName == null)
                {
                    accountName = "null";
                }
                if (ssdl == null)
                {
                    ssdl = "null";
                }

                // Returns at the first identity with a user, so any later Atlas identities are
                // never reported.
                return string.Format("accountname({0}) ssdl({1})", accountName, ssdl);
            }

            // Reached when no identity holds an Atlas user, and gives an empty summary rather than
            // null.
            return "";
        }

        /// <summary>
        /// ログ出し
        /// </summary>
        /// <param name="a_logger">ロガー</param>
        /// <param name="func">呼び出し元関数名</param>
        /// <param name="smsg">ログメッセージ</param>
        private static void logw(IATLoggingEx a_logger, string func, string smsg)
        {
            if (a_logger == null || smsg == null)
            {
                return;
            }

            // Without a function name the warning is logged with an empty source rather than null.
            string logsrc = "";
            if (func != null)
            {
                logsrc = func;
            }

            a_logger.LOG_WARNING(ATLogEventType.Warning, logsrc, smsg);
        }
    }
}
