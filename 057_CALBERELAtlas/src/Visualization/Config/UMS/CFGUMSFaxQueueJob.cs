/*
 * Carries one fax job: a numeric id, byte and page counters, dial attempts, timestamps, sender and
 * recipient details and a report printer name. It also holds the owning user by name and id, a
 * status, a result and a waiting number. Every string setter stores an empty string for null and
 * trims anything else, so the constructor leaves all text members empty by assigning null.
 * Counters start at 0, times at DateTime.MinValue, the suspended span at zero, status at Unknown
 * and the result at Success. ToString shows only the id.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UMS;

namespace CALBEREL.Atlas.Visualization.Config.UMS {
    /// <summary>
    /// Class extends <see cref="ATVisualParamObject"/> to transfer a fax queue job object.
    /// </summary>
    [DataContract]
    public class CFGUMSFaxQueueJob : ATVisualParamObject {
        [DataMember]
        private String disconnectReason;
        [DataMember]
        private String recipientCompany;
        [DataMember]
        private String recipientDepartment;
        [DataMember]
        private String recipientFaxNumber;
        [DataMember]
        private String recipientName;
        [DataMember]
        private String reportPrinterName;
        [DataMember]
        private String senderName;
        [DataMember]
        private String senderCompany;
        [DataMember]
        private String senderDepartment;
        [DataMember]
        private String senderEmailAddress;
        [DataMember]
        private String senderFaxNumber;
        [DataMember]
        private String senderSubject;
        [DataMember]
        private String user;

        public CFGUMSFaxQueueJob() {
            Id = 0;
            BytesSent = 0;
            BytesTotal = 0;
            DisconnectReason = null;
            // DateTime.MinValue is the start value for all three timestamps; they are plain
            // auto-properties, so later values are stored without conversion or checks.
            LastSendTime = DateTime.MinValue;
            MailReceivedTime = DateTime.MinValue;
            NrOfPages = 0;
            NrOfDialAttempts = 0;
            RecipientCompany = null;
            RecipientDepartment = null;
            RecipientFaxNumber = null;
            RecipientName = null;
            ReportPrinterName = null;
            Result = UMSFaxQueueResult.Success;
            SenderCompany = null;
            SenderDepartment = null;
            SenderEmailAddress = null;
            SenderFaxNumber = null;
            SenderName = null;
            SenderSubject = null;
            SendTime = DateTime.MinValue;
            Status = UMSFaxQueueJobStatus.Unknown;
            SuspendedTimeSpan = TimeSpan.Zero;
            User = null;
            UserGuid = ATGuid.Empty;
            WaitingNumber = 0;
        }

        public String DisconnectReason {
            get {
                return disconnectReason;
            }
            set {
                // Checking IsNullOrEmpty stores the same result as a plain null check, because
                // trimming an empty string also yields an empty string; whitespace-only text is
                // trimmed down to empty too.
                disconnectReason = String.IsNullOrEmpty(value) ? String.Empty : value.Trim();
            }
        }

        /// <summary>
        /// Both byte counters start at 0 on a new job, so any ratio of BytesSent to BytesTotal must
        /// handle BytesTotal being 0.
        /// </summary>
        [DataMember]
        public int BytesSent { get; set; }

        [DataMember]
        public int BytesTotal { get; set; }

       [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime LastSendTime { get; set; }

        [DataMember]
        public DateTime MailReceivedTime { get; set; }

        [DataMember]
        public int NrOfPages { get; set; }

        [DataMember]
        public int NrOfDialAttempts { get; set; }

        public String RecipientCompany {
            get {
                return recipientCompany;
            }
            set {
                recipientCompany = value != null ? value.Trim() : String.Empty;
            }
        }

        public String RecipientDepartment {
            get {
                return recipientDepartment;
            }
            set {
                recipientDepartment = value != null ? value.Trim() : String.Empty;
            }
        }

        public String RecipientFaxNumber {
            get {
                return recipientFaxNumber;
            }
            set {
                recipientFaxNumber = value != null ? value.Trim() : String.Empty;
            }
        }

        public String RecipientName {
            get {
                return recipientName;
            }
            set {
                recipientName = value != null ? value.Trim() : String.Empty;
            }
        }

        public String ReportPrinterName {
            get {
                return reportPrinterName;
            }
            set {
                // Same rule as DisconnectReason: null, empty and whitespace-only text all end up
                // as an empty string.
                reportPrinterName = !string.IsNullOrEmpty(value) ? value.Trim() : String.Empty;
            }
        }

        [DataMember]
        public UMSFaxQueueResult Result { get; set; }

        public String SenderCompany {
            get {
                return senderCompany;
            }
            set {
                senderCompany = value != null ? value.Trim() : String.Empty;
            }
        }

        public String SenderDepartment {
            get {
                return senderDepartment;
            }
            set {
                senderDepartment = value != null ? value.Trim() : String.Empty;
            }
        }

        public String SenderFaxNumber {
            get {
                return senderFaxNumber;
            }
            set {
                senderFaxNumber = value != null ? value.Trim() : String.Empty;
            }
        }

        public String SenderEmailAddress {
            get {
                return senderEmailAddress;
            }
            set {
                senderEmailAddress = value != null ? value.Trim() : String.Empty;
            }
        }

        public String SenderName {
            get {
                return senderName;
            }
            set {
                senderName = value != null ? value.Trim() : String.Empty;
            }
        }

        public String SenderSubject {
            get {
                return senderSubject;
            }
            set {
                senderSubject = value != null ? value.Trim() : String.Empty;
            }
        }

        [DataMember]
        public DateTime SendTime { get; set; }

        [DataMember]
        public UMSFaxQueueJobStatus Status { get; set; }

        /// <summary>
        /// Starts at TimeSpan.Zero and stores whatever span is assigned.
        /// </summary>
        [DataMember]
        public TimeSpan SuspendedTimeSpan { get; set; }

        /// <summary>
        /// Both this property and its backing field carry [DataMember], under names differing only
        /// by case, so the user name is written once under each name.
        /// </summary>
        [DataMember]
        public String User {
            get {
                return user;
            }
            set {
                user = value != null ? value.Trim() : String.Empty;
            }
        }

        /// <summary>
        /// ATGuid.Empty on a new job; this id and the User name are set independently of each
        /// other.
        /// </summary>
        [DataMember]
        public ATGuid UserGuid { get; set; }

        [DataMember]
        public int WaitingNumber { get; set; }

        public override String ToString() {
            // Example: a job with Id 17 prints as "17", and a new job prints as "0".
            return Id.ToString();
        }
    }
}
