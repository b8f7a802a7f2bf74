/*
 * Reports on Outlook. IsOutlook32BitInstalled asks the ATOutlookMapiDetector singleton for the
 * 32-bit MAPI support type and accepts only Registry32 or Wow. GetOutlookVersion reads the CurVer
 * value under the Outlook.Application ProgID and returns its first number, or 0 when none is
 * found.
 */
using System;
using System.Text.RegularExpressions;

using CALBEREL.Atlas.Mapi;
using CALBEREL.Atlas.OS;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Outlook情報取得
    /// </summary>
    public class MAPIOutlookDetector
    {
        /// <summary>
        /// 32bitOutlookインストールの有無
        /// </summary>
        /// <returns>true: インストール済み、false: 未インストール</returns>
        public static bool IsOutlook32BitInstalled(out ATMapiSupportType mapiSupport)
        {
            // Reset first, so a false result always leaves the out value as None.
            mapiSupport = ATMapiSupportType.None;
            // The error detail returned here is ignored, so callers only ever see true or false.
            ATMapiSupportType rc = ATOutlookMapiDetector.Instance.Get32BitMapiSupport(out MapiSupportError lastError, null);
            if (rc == ATMapiSupportType.Registry32)
            {
                mapiSupport = rc;
                return true;
            }
            if (rc == ATMapiSupportType.Wow)
            {
                mapiSupport = rc;
                return true;
            }
            return false;
        }

        // アウトルックProgID
        public const string OutlookProgId = "Outlook.Application";
        // アウトルックのサブキー 現在のバージョン
        public const string OutlookCurrentVersion = "CurVer";

        /// <summary>
        /// Outlookバージョン取得
        /// </summary>
        /// <returns></returns>
        public static int GetOutlookVersion()
        {
            string version = COMObjectInfo.GetSubKeyValueFromProgID(OutlookProgId, OutlookCurrentVersion, null);
            if (version == null)
            {
                return 0;
            }

            // Splits on runs of non-digits, so "Outlook.Application.16" gives "" and "16".
            string[] numbers = System.Text.RegularExpressions.Regex.Split(version, @"\D+");
            if (numbers == null)
            {
                return 0;
            }
            
            foreach (string number in numbers)
            {
                int ret;
                // Empty pieces such as the leading "" are skipped. A piece too large for int fails
                // TryParse and the next piece is tried, so the example gives 16.
                if (!string.IsNullOrEmpty(number) && int.TryParse(number, out ret))
                {
                    return ret;
                }
            }
            return 0;
        }
    }
}
