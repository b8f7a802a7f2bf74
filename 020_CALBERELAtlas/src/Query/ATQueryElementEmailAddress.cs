/*
 * Filter leaf that matches an attribute against an email address held as an untyped object; Clone
 * builds a new node that shares the same attribute string and address object.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementEmailAddress : IATQueryElement
    {
        public ATQueryElementEmailAddress(string a_attribute, object a_emailAddress)
        {
            Attribute = a_attribute;
            EmailAddress = a_emailAddress;
        }

        #region ATQueryElement implementation
        public string Attribute { get; private set; }
        public object EmailAddress { get; private set; }

        public object Clone()
        {
            return new ATQueryElementEmailAddress(Attribute, EmailAddress);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementEmailAddress(this);
        }
        #endregion
    }
}
