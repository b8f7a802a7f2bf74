/*
 * Exposes one user's mailbox details (SID, email address, mailbox DN, Exchange server DN and
 * version) from the base-class fields of an ATADMailbox, which the static Retrieve methods have
 * LoadMailboxData fill. Retrieve(SecurityIdentifier) and RetrieveCurrent both end in the
 * string-SID Retrieve, while RetrieveByAccountName looks the user up by domain SAM account name.
 * Each of these returns the instance only when the load reports 0, and null otherwise.
 * GetADExchangeDN can rebuild the server DN from the server name, which is why IsValid accepts
 * either a DN or a server name. The protected logging helpers write nothing when the logger or
 * message is null.
 */
using System;
using System.Security.Principal;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices.ComTypes;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Mapi;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.OS;
using CALBEREL.Atlas.Config;



namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// メールボックス情報即時取得クラス
    /// </summary>
    public class MAPIMailboxDetector : ATADMailbox
    {
        /// <summary>
        /// ExchangeサーバーDNのフォーマット
        /// </summary>
        protected const string FormatServerDN = "/cn=Configuration/cn=Servers/cn={0}/cn=Microsoft Private MDB";

        /// <summary>
        /// ログ
        /// </summary>
        public const string LogCategory = "EXTMAPI";
        /// <summary>
        /// Stays null when the parameterless constructor is used, and every static Retrieve method
        /// uses that constructor.
        /// </summary>
        private IATLoggingEx m_logger = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="a_logger"></param>
        public MAPIMailboxDetector(IATLoggingEx a_logger)
            : base()
        {
            // Debug.Assert is compiled only into debug builds, so a release build accepts a null
            // logger here.
            Debug.Assert(a_logger != null);
            m_logger = a_logger;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MAPIMailboxDetector()
            : base()
        {
        }

        /// <summary>
        /// SID
        /// </summary>
        public string Sid
        {
            get { return m_sid; }
        }

        public string EmailAddress
        {
            get { return m_mail; }
        }

        /// <summary>
        /// メールボックスDN
        /// </summary>
        public string MailboxDN
        {
            get { return m_mailboxDN; }
        }

        /// <summary>
        /// AD上でサーバーが存在する場所
        /// </summary>
        public string ADExchangeDN
        {
            get { return m_exchangeDN; }
        }

        /// <summary>
        /// Exchangeのバージョン
        /// </summary>
        /// <returns></returns>
        public long GetExchangeMailboxVersion()
        {
            return m_exchangeVersionNumber;
        }


        /// <summary>
        /// Exchangeサーバーの正式なDN取得
        /// </summary>
        /// <remarks>AD上で存在する場所</remarks>
        /// <returns>DN文字列</returns>
        public string GetADExchangeDN(bool prefereShort)
        {
            // Starts from the stored DN, which is returned when no short form is asked for.
            string dn = m_exchangeDN;

            // A short form asked for with a known server name wins even over a stored DN. For
            // example, server name EX01 gives "/cn=Configuration/cn=Servers/cn=EX01/cn=Microsoft
            // Private MDB".
            if (prefereShort == true && m_serverName != null)
            {
                dn = string.Format(FormatServerDN, m_serverName);
                return dn;
            }

            // A stored DN is returned unchanged and is never rebuilt.
            if (dn != null)
            {
                return dn;
            }

            // ExchangeSIDからDNを保管しているのEntryIdをもらうゆうことは基本的に存在しないとは思えるが
            // 保管されていないケースとしては以下のことが考えられる（引数が渡ってくるわけだから、SIDは判明しているとして・・・）
            // - 1. Officeがないコンピュータとから参照してExchangeDNを保管していない、ExchangeServerDNが判明しているなら、こうゆうフォーマットで復元できる。
            // - 4. EntryIdに保管されているが、りやってコードからはEntryIdを復元しているのでExchangeDNがnullということはない
            if (m_serverName == null)
            {
                // 諦めます・・・
                return null;
            }
            
            // Reached only with no stored DN, so the DN is rebuilt from the server name in the
            // same format as the short form.
            return string.Format(FormatServerDN, m_serverName);
        }

        /// <summary>
        /// Exchangeサーバーの正式なDN取得
        /// </summary>
        /// <remarks>AD上で存在する場所</remarks>
        /// <returns>DN文字列</returns>
        public string GetADExchangeDN()
        {
            // Passing false means a stored DN is preferred over one rebuilt from the server name.
            return GetADExchangeDN(false);
        }

        public bool IsLegacyExchangeServer()
        {
            // A version number below this fixed threshold counts as legacy, and one equal to or
            // above it does not, so an unloaded version of 0 also reads as legacy.
            if (m_exchangeVersionNumber < 88218628259840L)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exchangeサーバー名取得
        /// </summary>
        /// <param name="a_lowerCase">小文字に変換するかどうか</param>
        /// <returns>サーバ名</returns>
        public string GetServerName(bool a_lowerCase)
        {
            // Without a server name there is nothing to convert, so null is returned whatever the
            // case flag.
            if (m_serverName == null)
            {
                return null;
            }

            if (a_lowerCase)
            {
                // ToLower without arguments uses the current culture's casing rules.
                return m_serverName.ToLower();
            }
            return m_serverName;
        }


        /// <summary>
        /// 有効な情報が返ってきたか判定する
        /// </summary>
        public bool IsValid()
        {
            // SID、メールボックスのDN、恐らくExchangeサーバー名を判定に使用する
            if (m_sid == null)
            {
                // A missing SID alone makes the result invalid, whatever else was loaded.
                return false;
            }

            if (m_mailboxDN == null)
            {
                return false;
            }

            // Either value is enough, because GetADExchangeDN can rebuild the DN from the server
            // name alone.
            if (m_exchangeDN == null && m_serverName == null)
            {
                // Exchangeサーバーが判別できない・・・この時点では失敗としておく。
                return false;
            }

            return true;
        }

        /// <summary>
        /// .NET SecurityIdentifier型でSidを得る
        /// </summary>
        /// <returns>SecurityIdentifier．失敗すれば例外</returns>
        public SecurityIdentifier GetSecurityIdentifier()
        {
            return CALBEREL.Atlas.Mapi.ATADMailbox.getSid(m_sid);
        }

        /// <summary>
        /// 情報取得
        /// </summary>
        /// <param name="a_sid">ユーザーのSID(.NETのSecurityIdentifier)</param>
        /// <returns>取得できたらMAPIMailboxDetectorのインスタンス_ それ以外はnull</returns>
        public static MAPIMailboxDetector Retrieve(SecurityIdentifier a_sid)
        {
            // A null SID returns null at once without attempting any load.
            if (null == a_sid)
            {
                return null;
            }
            
            return Retrieve(a_sid.ToString());
        }

        /// <summary>
        /// 情報取得
        /// </summary>
        /// <param name="a_sid">ユーザーのSID．文字列</param>
        /// <returns>取得できたらMAPIMailboxDetectorのインスタンス_ それ以外はnull</returns>
        public static MAPIMailboxDetector Retrieve(string a_sid)
        {
            // The new instance has no logger, and the load is given a null log, so this lookup
            // writes no log.
            MAPIMailboxDetector mbx = new MAPIMailboxDetector();

            // まずメールボックス取得してみる
            int hr = LoadMailboxData(a_sid, mbx, (IATLog)null);
            // Only 0 counts as success, and any other code throws the partly filled instance away.
            if (hr == 0)
            {
                return mbx;
            }
            return null;
        }

        public static MAPIMailboxDetector RetrieveByAccountName(string a_accountName)
        {
            MAPIMailboxDetector mbx = new MAPIMailboxDetector();

            // まずメールボックス取得してみる
            int hr = LoadMailboxData(ContextType.Domain,IdentityType.SamAccountName,a_accountName, mbx, (IATLog)null);
            if (hr == 0)
            {
                return mbx;
            }
            return null;
        }

        /// <summary>
        /// 現在プロセス情報取得
        /// </summary>
        /// <returns>取得できたらMAPIMailboxDetectorのインスタンス_ それ以外はnull</returns>
        public static MAPIMailboxDetector RetrieveCurrent()
        {
            string sid = null;

            sid = GetCurrentProcessUserSid();
            // If the process user's SID cannot be found, no lookup is attempted.
            if (sid == null)
            {
                return null;
            }

            return Retrieve(sid);
        }

        /// <summary>
        /// デバッグログ出力
        /// </summary>
        /// <param name="a_logger">ロガー</param>
        /// <param name="a_source">ソース名(nullならLogCategory)</param>
        /// <param name="a_msg">メッセージ</param>
        protected static void writeLog(IATLoggingEx a_logger, string a_source, string a_msg)
        {
            if (a_logger == null)
            {
                return;
            }

            if (a_msg == null)
            {
                return;
            }

            // A null source falls back to the "EXTMAPI" category.
            string source = (a_source == null) ? LogCategory : a_source;
            // Written at debug level, but with the Information event type.
            a_logger.LOG_DEBUG(ATLogEventType.Information, source, a_msg);
        }

        protected static void writeLog(IATLoggingEx a_logger, string a_msg)
        {
            writeLog(a_logger, null, a_msg);
        }

        protected static void logError(IATLoggingEx a_logger, string a_source, Exception ex)
        {
            if (a_logger == null)
            {
                return;
            }

            if (ex == null)
            {
                return;
            }


            string source = (a_source == null) ? LogCategory : a_source;
            // Only the exception message is logged, not its type or stack trace.
            a_logger.LOG_ERROR(ATLogEventType.Error, source, ex.Message);
            return;
        }

        protected static void logError(IATLoggingEx a_logger, Exception ex)
        {
            logError(a_logger, null, ex);
        }
    }
}
