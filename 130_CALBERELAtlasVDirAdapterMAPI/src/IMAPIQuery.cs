namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// MAPIクエリインタフェース (検索ワーカー兼タスク)
    /// </summary>
    public interface IMAPIQuery : IMAPITask, IVDSearchWorker
    {
    }
}
