using System;

namespace CALBEREL.Atlas.Query
{
    /// <summary>
    /// Filter element for a full-text search on an attribute.
    /// </summary>
    [Serializable]
    public class ATQueryElementFullTextSearch : IATQueryElement
    {
        public ATQueryElementFullTextSearch (string a_attribute, object a_value)
        {
            Attribute = a_attribute;
            Value = a_value;
        }

        #region ATQueryElement implementation
        public string Attribute { get; private set; }
        public object Value { get; private set; }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementFullTextSearch(this);
        }

        public object Clone()
        {
            // The clone shares the same Value object.
            return new ATQueryElementFullTextSearch(Attribute, Value);
        }
        #endregion
    }
}
