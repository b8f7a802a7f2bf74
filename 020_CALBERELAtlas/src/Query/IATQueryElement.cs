/*
 * A query node that accepts a visitor and can clone itself.
 */
namespace CALBEREL.Atlas.Query
{
    public interface IATQueryElement
    {
        void ReceiveVisitor(IATQueryVisitor a_visitor);
        object Clone();
    }
}
