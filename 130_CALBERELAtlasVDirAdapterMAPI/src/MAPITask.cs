using System.Collections.Concurrent;

using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.ExternalProcess.Process;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// タスクインタフェース
    /// </summary>
    /// <remarks>クエリ検索(IMAPIQueryProcess)、高速リスト(MAPIQueryListProcess)、複数AD向け検索で共用</remarks>
    public interface IMAPITask
    {
        /// <summary>
        /// 終了処理
        /// </summary>
        void Cleanup();

        /// <summary>
        /// リクエスト追加
        /// </summary>
        /// <param name="a_request">MAPIQueryRequest</param>
        /// <param name="a_param">任意パラメータ</param>
        /// <returns></returns>
        bool AddRequest(MAPIQueryRequest a_request, object a_param);

        /// <summary>
        /// アダプターベースDN
        /// </summary>
        RfcLdapDN AdapterBaseDN
        {
            get;
        }

        /// <summary>
        /// 要求取得
        /// </summary>
        RfcSearchRequest Request
        {
            get;
        }

        /// <summary>
        /// 検索エントリーサイズ
        /// </summary>
        int SizeLimit
        {
            get;
        }

        /// <summary>
        /// 結果書き込み
        /// </summary>
        /// <param name="a_entry">エントリー</param>
        /// <param name="a_result">検索結果</param>
        /// <returns></returns>
        int AddResult(RfcSearchResultEntry a_entry, VDSearchWorker_State a_result);

        /// <summary>
        /// 結果書き込み
        /// </summary>
        /// <param name="a_entry">エントリー</param>
        /// <param name="a_result">検索結果</param>
        /// <returns></returns>
        int AddResult(byte[] a_entry, VDSearchWorker_State a_result);

        /// <summary>
        /// 検索時間
        /// </summary>
        double Duration
        {
            // The duration is writable because it is filled in from outside the task, for example
            // by the StartTiming and StopTiming pair on query processes.
            get;
            set;
        }

        /// <summary>
        /// タスクタイプ
        /// </summary>
        MAPIQueryType QueryType
        {
            get;
        }
    }

    /// <summary>
    /// PIDの取得タイミング
    /// </summary>
    public enum MAPIPidResolutionType
    {
        /// <summary>
        /// むりやり上書きさせないなんでもvirが操作する
        /// </summary>
        Default = 0,

        /// <summary>
        /// 起動直後の初回クエリAPIが走る毎回のみ実施
        /// </summary>
        CachedPidResolution = 1,

        /// <summary>
        ///リゾルバーAPIが走る毎回実施
        /// </summary>
        LatePidResolution = 2,
    }

    /// <summary>
    /// 優先度
    /// </summary>
    public enum MAPIQueryPriority
    {
        /// <summary>
        /// 通常
        /// </summary>
        Normal,

        /// <summary>
        /// 高
        /// </summary>
        High,
    }

    /// <summary>
    /// タスク要求項目
    /// </summary>
    public enum MAPIQueryRequest
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// ユーザー要求(中止など)
        /// </summary>
        UserCancel,

        /// <summary>
        /// 転送停止
        /// </summary>
        StopTransfer,

        /// <summary>
        /// 転送一時停止
        /// </summary>
        SuspendTransfer,

        /// <summary>
        /// 転送再開
        /// </summary>
        ResumeTransfer,
    }

    /// <summary>
    /// クエリタイプ
    /// </summary>
    public enum MAPIQueryType
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// エラー
        /// </summary>
        Error,

        /// <summary>
        /// インデックスクエリエラー
        /// </summary>
        IndexError,

        /// <summary>
        /// クエリ
        /// </summary>
        Query,

        /// <summary>
        /// インデックスクエリ
        /// </summary>
        IndexQuery,

        /// <summary>
        /// インデックスクエリ中止
        /// </summary>
        CancelIndexQuery,

        /// <summary>
        /// 全て
        /// </summary>
        All,

        /// <summary>
        /// Message store query (named by the search queue): queued in the message queue, where it
        /// cancels the waiting MAPI store queries of the search queue.
        /// </summary>
        MessageStoreQueryType,

        /// <summary>
        /// MAPI store query (named by the search queue): an "open folder" query of the search queue.
        /// </summary>
        MAPIStoreQueryType,
    }

    /// <summary>
    /// 一致方法
    /// </summary>
    public enum MapiMatchType
    {
        /// <summary>
        /// 部分一致
        /// </summary>
        Contains,

        /// <summary>
        /// 完全一致
        /// </summary>
        ExactMatch,

        /// <summary>
        /// なし
        /// </summary>
        None,
    }

    /// <summary>
    /// MAPIクエリプロセスインタフェース
    /// </summary>
    public interface IMAPIQueryProcess : IMAPITask, IVDSearchWorkerProcessEx
    {
        /// <summary>
        /// プロセスID
        /// </summary>
        /// <remarks>ワーカー/スレッドのきりわけ等の識別目的</remarks>
        int Id {
            // The Id separates workers and threads from each other, so it is only meaningful if
            // each running process has a distinct value.
            get;
            set;
        }

        /// <summary>
        /// StartTiming should be called before StopTiming so that the measured span is valid.
        /// </summary>
        void StartTiming();

        void StopTiming();
    }
}
