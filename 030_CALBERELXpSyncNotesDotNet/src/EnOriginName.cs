namespace CALBEREL.XpSyncNotesDotNet
{
    /// <summary>
    /// Enthält die verschiedenen Syncparteien
    /// </summary>
    public enum EnOriginName
    {
        /// <summary>
        /// Names the two sync sides; code may store or compare the numeric values, so keep this
        /// order.
        /// </summary>
        Outlook,
        Notes
    }
}
