using System;
using System.Collections.Generic;

namespace CALBEREL.XpUmsShared.ControlWords
{
    public class ControlWord
    {
        /// <summary>
        /// Ids of the fax control words read from a fax group file. AttachmentName is the 100 that
        /// the fax dialog applies as attachment; the forwarding words of a received fax follow
        /// after the dialog's ids up to 110.
        /// </summary>
        public enum ControlWordId
        {
            AttachmentName = 100,
            MessageBody = 111,
            MessageSubject = 112,
            NormalizedSubject = 113,
            ReceiveTime = 114,
            SenderFaxPage = 115,
            SenderName = 116,
            SenderFaxNumber = 117
        }

        public ControlWord(int id, string value)
        {
            Id = id;
            Value = value;
        }

        public int Id { get; private set; }
        public string Value { get; private set; }
    }

    public class ControlWords : List<ControlWord>
    {
        public List<ControlWord> FindControlWords(int id)
        {
            // Returns every entry with this number, possibly several, or an empty list when none
            // match.
            return FindAll(p => p.Id.Equals(id));
        }
    }
}
