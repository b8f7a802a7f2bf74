using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    ///     ContactToastEventArgs  does not much meaning so far.
    /// </summary>
    public class XPContactToastEventArgs
    {
        /// <summary>
        ///     The new toast messages.
        /// </summary>
        /// <value>new toast messages recieved</value>
        public IReadOnlyList<XPContactToast> NewToasts { get; set; }
    }
}
