namespace CALBEREL.GUI.Windows.EMail {
    using System;
    using System.IO;

    /// <summary>
    /// Represents a mail attachment.
    /// </summary>
    public class EMailAttachment {
        private string file;

        /// <summary>
        /// Initializes a new instance of the "EMailAttachment" class.
        /// </summary>
        public EMailAttachment() {
            // A new GUID string per attachment, so every embedded image gets a distinct content id
            // for its cid: reference.
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Gets or sets if the file should be attached: Embedded or normal.
        /// </summary>
        public bool Embedded {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the attachment file.
        /// </summary>
        public string File {
            get {
                return file;
            }
            set {
                // The field is cleared before validation, so a rejected value leaves File empty
                // rather than keeping the previous path.
                file = string.Empty;

                if (string.IsNullOrWhiteSpace(value)) {
                    throw new ArgumentException("You have to pass a fully qualified file path.", "File");
                }
                else if (!System.IO.File.Exists(value)) {
                    throw new FileNotFoundException(string.Format("The specified file \"{0}\" does not exist.", value), "File");
                }

                file = value;
            }
        }

        /// <summary>
        /// Gets the ID of this attachment.
        /// </summary>
        public string Id {
            get;
            private set;
        }
    }
}
