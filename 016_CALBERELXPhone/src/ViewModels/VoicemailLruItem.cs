namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// One entry of the list of voicemail numbers called last: its position in that list and the number.
    /// </summary>
    public class VoicemailLruItem
    {
        public int Id { get; set; }
        public string Number { get; set; }
    }
}
