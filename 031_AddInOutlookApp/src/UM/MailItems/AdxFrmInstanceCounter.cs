namespace AddInOutlookApp.UM.MailItems
{
    /// <summary>
    /// Number of fax and voice form instances alive; the first one is the normal instance, later ones are duplicates.
    /// </summary>
    internal static class AdxFrmInstanceCounter
    {
        public static int Fax_Counter;
        public static int Voice_Counter;
    }
}
