namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  /**
   * <summary>
   * abstract client mapi adapter base class
   * </summary>
   */
  public abstract class CLTMAPIAdapterBase : VDAdapterBase
  {
    /** 
     * add query async
     */
    public abstract void EnqueueQuery(IVDSearchWorker a_worker, MAPIQueryPriority a_priority);
    
    /** 
     * add query async
     */
    public abstract void EnqueueQuery(IVDSearchWorker a_worker);

    /// <summary>
    /// Reports whether the adapter becomes active or inactive; implementations decide what to start
    /// or stop.
    /// </summary>
    public abstract void OnStateNotification(bool a_active);
      
    /**
     *  ctor
     */
    public CLTMAPIAdapterBase(IVDVirtualDirectory a_vd)
      : base(a_vd)
    {
    }
  }
}
