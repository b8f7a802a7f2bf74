/*
 * Describes one addressee of a fax or SMS: the number, names, company data, customer and record
 * IDs, e-mail, and the recipient type.
 */
namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public class XsDnRecipient
    {
        public string Number { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Department { get; set; }
        public string CustomerNumber { get; set; }
        public string RecordID { get; set; }
        public object Reserved { get; set; }
        public string EMail { get; set; }
        public XsDnRecipientType RecipientType { get; set; }

        /// <summary>
        /// All strings start empty and RecipientType starts as To; Reserved is left null.
        /// </summary>
        public XsDnRecipient()
        {
            Number = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Company = string.Empty;
            Department = string.Empty;
            CustomerNumber = string.Empty;
            RecordID = string.Empty;
            EMail = string.Empty;
            RecipientType = XsDnRecipientType.To;
        }
        public override string ToString()
        {
            // The output order differs from declaration order: names, company and department come
            // first, Number is fifth, and CustomerNumber and RecordID are last. Reserved is not
            // printed.
            return string.Format("FirstName: '{0}' " +
                "LastName: '{1}' " +
                "Company: '{2}' " +
                "Department: '{3}' " +
                "Number: '{4}' " +
                "eMail: '{5}' " +
                "RecipientType: '{6}' " +
                "CustomerNumber: '{7}' " +
                "RecordID: '{8}'",
                FirstName, LastName, Company, Department, Number, EMail, RecipientType, CustomerNumber, RecordID
                );
        }
    }

}
