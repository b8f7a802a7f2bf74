/*
 * Filter leaf that matches an attribute against a phone number held as an untyped object; both are
 * set once in the constructor, and Clone builds a new node that shares the same references.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementPhoneNumber : IATQueryElement
    {
        public ATQueryElementPhoneNumber(string a_attribute, object a_phoneNumber)
        {
            Attribute = a_attribute;
            PhoneNumber = a_phoneNumber;
        }

        #region ATQueryElement implementation
        public string Attribute { get; private set; }
        public object PhoneNumber { get; private set; }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementPhoneNumber(this);
        }

        public object Clone()
        {
            return new ATQueryElementPhoneNumber(Attribute, PhoneNumber);
        }
        #endregion
    }
}
