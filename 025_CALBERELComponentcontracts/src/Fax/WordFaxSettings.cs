using System;

namespace CALBEREL.Component.contracts.Fax
{
    [Serializable]
    public class WordFaxSettings : ICloneable
    {
        #region public properties

        /// <summary>
        /// Stores the number of the receiver that will ultimately be used
        /// to send the fax. This may or may not be null.
        /// </summary>
        public string FieldFaxNumber { get; set; }

        /// <summary>
        /// Subject of the FAX
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Priority of the FAX
        /// </summary>
        public eFaxPriority Priority { get; set; }

        /// <summary>
        /// RenderingLocation of the FAX
        /// </summary>
        public eFaxRendering RenderingLocation { get; set; }

        /// <summary>
        /// SendTimeOptions of the FAX
        /// </summary>
        public eSendTimeOption SendTimeOptions { get; set; }

        /// <summary>
        /// For some SendTimeOptions, the date and time the FAX should be send.
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// CoverPage info of the FAX
        /// </summary>
        public CoverPageSettings CoverPage { get; set; }

        /// <summary>
        /// Used to define if a fax should be send via the internal xpert fax driver
        /// </summary>
        public bool IsSendViaInternalInterface { get; set; }

        #endregion

        #region public constructors

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public WordFaxSettings()
        {
            // Null means no receiver number has been chosen yet.
            FieldFaxNumber = null;
            Subject = string.Empty;
            Priority = eFaxPriority.Middle;
            RenderingLocation = eFaxRendering.OnServer;
            SendTimeOptions = eSendTimeOption.AsSoonAsPossible;
            // The default scheduled time is ten minutes after construction; it is used only with
            // send-time options that take a time.
            SendTime = DateTime.Now + TimeSpan.FromMinutes(10);
            CoverPage = new CoverPageSettings();
        }

        #endregion

        #region Implementation of ICloneable

        /// <summary>
        /// Deep copy: CoverPage is cloned as well, so editing the copy's field names does not
        /// affect the original. Throws if CoverPage is null.
        /// </summary>
        public object Clone()
        {
            WordFaxSettings result = new WordFaxSettings()
            {
                FieldFaxNumber = FieldFaxNumber,
                Subject = Subject,
                Priority = Priority,
                RenderingLocation = RenderingLocation,
                SendTimeOptions = SendTimeOptions,
                SendTime = SendTime,
                CoverPage = (CoverPageSettings)CoverPage.Clone(),
                IsSendViaInternalInterface = IsSendViaInternalInterface
            };
            return result;
        }

        #endregion
    }
}
