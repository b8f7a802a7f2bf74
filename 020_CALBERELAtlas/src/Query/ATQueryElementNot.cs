/*
 * NOT node wrapping exactly one operand, which must be non-null when the node is built.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementNot : IATQueryElement
    {
        public ATQueryElementNot (IATQueryElement a_op)
        {
            Operand = a_op;

            Validate();
        }

        public IATQueryElement Operand { get; private set; }

        /// <summary>
        /// Throws ArgumentException for a missing operand; Operand has a private setter, so the
        /// check made in the constructor holds for the life of the node.
        /// </summary>
        private void Validate()
        {
            if( Operand == null )
                throw new ArgumentException(ResX.Ids_ExceptionATQueryOperantMissing);
        }

        #region IATQueryElement implementation
        public object Clone()
        {
            return new ATQueryElementNot(Operand);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementNot(this);
        }
        #endregion
    }
}
