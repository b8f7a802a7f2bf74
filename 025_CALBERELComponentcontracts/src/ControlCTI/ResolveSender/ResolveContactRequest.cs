/*
 * Carries the input for IControlCTI.In_Resolve_Contact, whose answer arrives as a ResolvedContact
 * on Out_Resolved_Contact. The constructor sets all eleven string properties to empty strings,
 * including Date through CallerName.
 */
using System;

namespace CALBEREL.Component.contracts.ControlCTI.ResolveSender
{
    public class ResolveContactRequest
    {
      /// <summary>
      /// Kind is a free string; nothing here limits it to the constants in ResolveContact_Kinds.
      /// </summary>
      public string Kind { get; set; }
      public string CallerNumber { get; set; }
      public string CallerId { get; set; }
      public string EntryId { get; set; }
      public string StoreId { get; set; }

        /// <summary>
        /// Xml String with TELEPHONY_SETTINGS
        /// </summary>
        public string PhoneSettings { get; set; }

        /// @since 6.5:
        //
        public string Date { get; set; }
        /// <summary>
        /// Date and Time are separate strings; nothing here parses or combines them.
        /// </summary>
        public string Time { get; set; }
        public string DocPages { get; set; }
        public string Period { get; set; }
        public string CallerName { get; set; }

        public ResolveContactRequest()
        {
          this.Kind = string.Empty;
          this.CallerNumber = string.Empty;
          this.EntryId = string.Empty;
          this.StoreId = string.Empty;
          this.PhoneSettings = string.Empty;
          /// @since 6.5:
          //
          this.Date = string.Empty;
          this.Time = string.Empty;
          this.DocPages = string.Empty;
          this.Period = string.Empty;
          this.CallerName = string.Empty;
          this.CallerId = string.Empty;
        }
    }
}
