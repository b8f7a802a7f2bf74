/*
 * Visitor over query trees with one method per concrete query element type. An element can pass
 * itself to the matching method, so the visitor gets the exact type without casts. Every
 * implementer must provide all of these methods. A new element type needs a new method here, and
 * each implementer then fails to compile until it adds that method.
 */
namespace CALBEREL.Atlas.Query
{
    public interface IATQueryVisitor
    {
        void VisitATQuery(ATQuery a_query);
        void VisitATQueryOrderElement(ATQueryOrderElement a_query);
        void VisitATQueryElementEqual(ATQueryElementEqual a_equal);
        void VisitATQueryElementUnequal(ATQueryElementUnequal a_unequal);
        void VisitATQueryElementGreaterOrEqual(ATQueryElementGreaterOrEqual a_greaterOrEqual);
        void VisitATQueryElementGreater(ATQueryElementGreater a_greaterOrEqual);
        void VisitATQueryElementLessOrEqual(ATQueryElementLessOrEqual a_lessOrEqual);
        void VisitATQueryElementLess(ATQueryElementLess a_lessOrEqual);
        void VisitATQueryElementPresent(ATQueryElementPresent a_present);
        void VisitATQueryElementSubstring(ATQueryElementSubstring a_substring);
        void VisitATQueryElementHasDocumentReference(ATQueryElementHasDocumentReference a_docRef);
        void VisitATQueryElementHasOwnDocumentReference(ATQueryElementHasOwnDocumentReference a_docRef);
        void VisitATQueryElementAnd(ATQueryElementAnd a_and);
        void VisitATQueryElementOr(ATQueryElementOr a_or);
        void VisitATQueryElementNot(ATQueryElementNot a_not);
        void VisitATQueryElementFullTextSearch(ATQueryElementFullTextSearch a_fullTextSearch);
        /// <summary>
        /// Phone number, SIP, XMPP, e-mail and IM address elements each have their own method, so a
        /// visitor can handle each address kind separately.
        /// </summary>
        void VisitATQueryElementPhoneNumber(ATQueryElementPhoneNumber a_phoneNumber);
        void VisitATQueryElementSipAddress(ATQueryElementSipAddress a_sipAddress);
        void VisitATQueryElementXmppAddress(ATQueryElementXmppAddress a_xmppAddress);
        void VisitATQueryElementEmailAddress(ATQueryElementEmailAddress a_emailAddress);
        void VisitATQueryElementImAddress(ATQueryElementImAddress aTQueryElementImAddress);
    }
}
