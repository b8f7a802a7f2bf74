using System;

namespace CALBEREL.Component.contracts.ControlCTI
{
    /// <summary>
    /// Serializable, so renaming or retyping a field breaks data already serialized with the binary
    /// formatter.
    /// </summary>
    [Serializable]
    public class SendEMailData
    {
        /// <summary>
        /// Nested flag values for the Flags property. The property stores them as a raw Int64
        /// rather than as this enum, so cast when you read or write it.
        /// </summary>
        [Flags]
        public enum FlagsValues : long
        {
            Empty = 0L,
            /// <summary>
            /// The constructor sets this bit. Clear it to stop a new instance from asking for the
            /// mail to be opened.
            /// </summary>
            OpenEMail = 1L,
        }

        /// <summary>From the <see cref="FlagsValues"/>.</summary>
        public Int64 Flags { get; set; }

		/// <summary>Spezifiziert den Absender</summary>
		public string From { get; set; }

		/// <summary>Spezifiziert die Empfänger</summary>
		public string To { get; set; }

		/// <summary>Spezifiziert CC-Empfänger</summary>
		public string Cc { get; set; }

		/// <summary>Spezifiziert BCC-Empfänger</summary>
		public string Bcc { get; set; }

		/// <summary>Spezifiziert das Subject</summary>
		public string Subject { get; set; }

		/// <summary>Spezifiziert den E-Mail-Body</summary>
		public string Body { get; set; }

		/// <summary>Spezifiziert die ggf. beigefügte(n) Datei(en). Wenn mehrere Dateien beigefügt werden sollen, die Angabe mit einem Semikolon trennen.</summary>
		public string Path2Attachment { get; set; }

		/// <summary>Spezifiziert besondere Optionen.</summary>
        public string Options { get; set; }
   
		/// <summary>
		/// ReceivedDateTime, NumberOfPages, SenderId and FaxNumber are plain strings. No format is
		/// enforced here.
		/// </summary>
		public string ReceivedDateTime { get; set; }

		public string NumberOfPages { get; set; }

		public string SenderId { get; set; }
   
		public string FaxNumber { get; set; } 
   

		/// <summary>
		/// Flags defaults to OpenEMail, not Empty, and all strings start as empty strings rather
		/// than null.
		/// </summary>
		public SendEMailData()
        {
            Flags = (long)FlagsValues.OpenEMail;
            From = string.Empty;
			To = string.Empty;
			Cc = string.Empty;
			Bcc = string.Empty;
			Subject = string.Empty;
			Body = string.Empty;
			Path2Attachment = string.Empty;
            Options = string.Empty;
			ReceivedDateTime = string.Empty;
			NumberOfPages = string.Empty;
			SenderId = string.Empty ;
			FaxNumber = string.Empty;
        }
    }
}
