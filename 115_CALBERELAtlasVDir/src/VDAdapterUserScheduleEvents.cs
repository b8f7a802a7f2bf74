namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas;

    /// <summary>
    /// Delegate definitions of the events of adapter.
    /// </summary>
    /// <param name="a_userInfo">Current search result entry of the scheduled user.</param>
    public delegate void OnUserScheduleEventHandler(VDIndexUserInfoCSPA a_userInfo);
}
