namespace CALBEREL.Dashboard.Client
{
    using System;

    /// <summary>
    /// The call a search belongs to; every field is optional and is added to the search URL only
    /// when set.
    /// </summary>
    public struct DBCallContext
    {
        public string CalledEMail { get; set; }
        public string CalledNo { get; set; }
        public string CallNo { get; set; }
        public string DisplayName { get; set; }
        public string Duration { get; set; }
        public string RedirectCallNo { get; set; }
        public string RedirectDisplayName { get; set; }
        public string RedirectType { get; set; }
        public int? State { get; set; }
        public DateTime? Time { get; set; }
    }
}
