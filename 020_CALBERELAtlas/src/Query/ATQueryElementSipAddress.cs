/*
 * Filter leaf that matches an attribute against a SIP address held as an untyped object; both are
 * set once in the constructor, and Clone builds a new node that shares the same references.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementSipAddress : IATQueryElement
    {
        public ATQueryElementSipAddress(string a_attribute, object a_sipAddress)
        {
            Attribute = a_attribute;
            SipAddress = a_sipAddress;
        }

        #region ATQueryElement implementation
        public string Attribute { get; private set; }
        public object SipAddress { get; private set; }

        public object Clone()
        {
            return new ATQueryElementSipAddress(Attribute, SipAddress);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementSipAddress(this);
        }
        #endregion
    }
}
