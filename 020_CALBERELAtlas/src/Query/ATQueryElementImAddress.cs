/*
 * Filter leaf that matches an attribute against an IM address held as an untyped object; both are
 * set once in the constructor, and Clone builds a new node that shares the same references.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementImAddress : IATQueryElement
    {
        public ATQueryElementImAddress(string a_attribute, object a_imAddress)
        {
            Attribute = a_attribute;
            ImAddress = a_imAddress;
        }

        #region ATQueryElement implementation
        public string Attribute { get; private set; }
        public object ImAddress { get; private set; }

        public object Clone()
        {
            return new ATQueryElementImAddress(Attribute, ImAddress);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementImAddress(this);
        }
        #endregion
    }
}
