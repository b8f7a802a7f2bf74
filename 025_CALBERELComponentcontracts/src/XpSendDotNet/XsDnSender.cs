/*
 * Holds the sender's contact details for an outgoing fax or SMS, all as strings.
 */
namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public class XsDnSender
    {
        public string FirstName { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Department { get; set; }
        public string Fax { get; set; }
        public string Phone { get; set; }
        public string Title { get; set; }
        public string Position { get; set; }
        public string EMail { get; set; }

        /// <summary>
        /// Every field begins as an empty string, so a freshly built sender prints no missing
        /// values.
        /// </summary>
        public XsDnSender()
        {
            FirstName = string.Empty;
            Name = string.Empty;
            Company = string.Empty;
            Department = string.Empty;
            Fax = string.Empty;
            Phone = string.Empty;
            Title = string.Empty;
            Position = string.Empty;
            EMail = string.Empty;
        }

        /// <summary>
        /// Values appear in declaration order on one line, each wrapped in single quotes.
        /// </summary>
        public override string ToString()
        {
            return string.Format("FirstName: '{0}' Name: '{1}' Company: '{2}' Deptarment: '{3}' Fax: '{4}' Phone: '{5}' Title: '{6}' Position: '{7}' EMail: '{8}'", FirstName, Name, Company, Department, Fax, Phone, Title, Position, EMail);
        }
    }
}
