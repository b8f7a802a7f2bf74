/*
 * Carries one call-control message, holding an action, a typed payload, a client Guid and an
 * optional status, error text and STUN/TURN list, and converts it to and from XML through
 * InternalOperationData. Serialize writes both Guids as text. Deserialize parses them back and
 * falls back to Guid.Empty. Unlike the configuration reader it returns null for empty input and
 * lets XML errors propagate.
 */
using CALBEREL.Atlas.Telephony.SoftphoneXmlLib;
using System;
using System.IO;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Telephony.SoftphoneXmlLib
{
    public class OperationData
    {
        #region Properties

        public Guid ID { get; private set; }

        public DataType Type { get; set; }

        public String Data { get; set; }

        /// <summary>
        /// Action here binds to the enum in this namespace, not System.Action, because the
        /// enclosing namespace takes precedence over the using directive.
        /// </summary>
        public Action Action { get; private set; }

        public Status Status { get; private set; }

        public String ErrorMsg { get; private set; }

        public Guid ClientGuid { get; private set; }

        public String[] StunTurn { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Meant for replies that carry only a status. ID stays Guid.Empty, and Data and StunTurn
        /// stay null.
        /// </summary>
        public OperationData(Guid a_clientGuid, Status a_status = Status.UNKNOWN, String a_errorMsg = null)
        {
            this.ClientGuid = a_clientGuid;

            // default values
            this.Type = DataType.UNKNOWN;
            this.Action = Action.UNKNOWN;

            // response type
            this.Status = a_status;
            this.ErrorMsg = a_errorMsg;
        }

        public OperationData(
            Guid a_id,
            DataType a_type,
            String a_data,
            Action a_action,
            Guid a_clientGuid,
            Status a_status = Status.UNKNOWN,
            String a_errorMsg = null,
            String[] a_stunTurn = null)
        {
            this.ID = a_id;
            this.Type = a_type;
            this.Data = a_data;
            this.Action = a_action;
            this.ClientGuid = a_clientGuid;

            // response type
            this.Status = a_status;
            this.ErrorMsg = a_errorMsg;
            this.StunTurn = a_stunTurn;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Null Data, ErrorMsg or StunTurn produce no element. On reading, a missing Data element
        /// becomes an empty string from the InternalOperationData constructor, so null Data comes
        /// back as "".
        /// </summary>
        public String Serialize()
        {
            InternalOperationData internalData = new InternalOperationData();
            internalData.CallID = this.ID.ToString();
            internalData.Type = this.Type;
            internalData.Data = this.Data;
            internalData.Action = this.Action;
            internalData.ClientGuid = this.ClientGuid.ToString();
            internalData.Status = this.Status;
            internalData.ErrorMsg = this.ErrorMsg;
            internalData.StunTurn = this.StunTurn;
            XmlSerializer xmlTargetSerializer = new XmlSerializer(typeof(InternalOperationData));

            using (StringWriter textWriter = new StringWriter())
            {
                textWriter.NewLine = "";
                xmlTargetSerializer.Serialize(textWriter, internalData);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Malformed XML is not caught here, so the serializer's exception reaches the caller.
        /// </summary>
        public static OperationData Deserialize(String a_xml)
        {
            if (!String.IsNullOrEmpty(a_xml))
            {
                XmlSerializer xmlTargetSerializer = new XmlSerializer(typeof(InternalOperationData));

                using (StringReader textReader = new StringReader(a_xml))
                {
                    Object obj = xmlTargetSerializer.Deserialize(textReader);

                    if (obj is InternalOperationData)
                    {
                        InternalOperationData dc = (InternalOperationData)obj;
                        Guid id;

                        // An unreadable CallID or ClientGuid becomes Guid.Empty rather than
                        // failing the whole message.
                        if (String.IsNullOrEmpty(dc.CallID) || Guid.TryParse(dc.CallID, out id) == false)
                        {
                            id = Guid.Empty;
                        }

                        Guid cid;

                        if (String.IsNullOrEmpty(dc.ClientGuid) || Guid.TryParse(dc.ClientGuid, out cid) == false)
                        {
                            cid = Guid.Empty;
                        }

                        return new OperationData(
                            id,
                            dc.Type,
                            dc.Data,
                            dc.Action,
                            cid,
                            dc.Status,
                            dc.ErrorMsg,
                            dc.StunTurn);
                    }
                }
            }

            return null;
        }

        #endregion Methods
    }
}
