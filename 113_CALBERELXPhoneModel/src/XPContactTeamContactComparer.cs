using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Sorting logic defintion for the client-side team member comparison.
    /// </summary>
    internal class XPContactTeamContactComparer : IComparer<XPTeamItem>
    {
        private readonly CLSGroup m_group;
        private readonly XPComponentTelephony m_componentTelephony;

        /// <summary>
        /// Creates a comparator to sort team contacts from a given group
        /// </summary>
        /// <param name="a_group"></param>
        /// <param name="a_componentTelephony"></param>
        public XPContactTeamContactComparer(CLSGroup   a_group,
                                            XPComponentTelephony a_componentTelephony)
        {
            m_componentTelephony = a_componentTelephony;
            m_group = a_group;
        }
        
        /// <summary>
        /// Comparator's compare method.
        /// </summary>
        /// <param name="a_contact1"></param>
        /// <param name="a_contact2"></param>
        /// <returns></returns>
        public int Compare(XPTeamItem a_contact1, XPTeamItem a_contact2)
        {
            // Only the Number order uses number comparison. Every other order goes through the
            // name or field comparison, including orders not handled by name in GetCompareValues.
            if (m_group.TeamContactSortOrder == CLSContactSortOrder.ByNumber)
            {
                return CompareByNumber(a_contact1, a_contact2);
            }
            else
            {
                return CompareByNameOrInfo(a_contact1, a_contact2);
            }
        }

        /// <summary>
        /// To compare entries sorted by number
        /// </summary>
        /// <param name="a_contact1"></param>
        /// <param name="a_contact2"></param>
        /// <returns></returns>
        private int CompareByNumber(XPTeamItem a_contact1, XPTeamItem a_contact2)
        {
            //Fallback to name comparing
            if (m_componentTelephony == null)
                return CompareByNameOrInfo(a_contact1, a_contact2);

            //Either both are unset or one unset, sort the unset to top
            if (a_contact1 == null && a_contact2 == null)
                return 0;
            //Either both are unset or one unset, sort the unset to top
            if (a_contact1 != null && a_contact2 == null)
                return 1;
            //Either both are unset or one unset, sort the unset to top
            if (a_contact1 == null)
                return -1;

            //Internal numbers are sorted before external ones.
            bool b1Internal = a_contact1.IsTeamDisplayNumberInternal;
            bool b2Internal = a_contact2.IsTeamDisplayNumberInternal;

            // An internal number always sorts before an external one, whatever the digits are. The
            // sort number only decides order within the same kind.
            if (b1Internal != b2Internal)
            {
                if (!b1Internal)
                    return 1;
                else
                    return -1;
            }
            string n1 = a_contact1.TeamSortNumber;
            string n2 = a_contact2.TeamSortNumber;

            // The ordinal comparison goes by character codes, not numeric value or culture. So
            // "10" sorts before "9", because '1' is less than '9'. A null sort number sorts before
            // any string.
            return String.CompareOrdinal(n1, n2);
        }

        /// <summary>
        /// Both TeamItems are compared by choosen sort order immediately. If the values are
        /// equal and the sort order is not by name, the items are additionally ordered by name.
        /// </summary>
        /// <param name="a_contact1"></param>
        /// <param name="a_contact2"></param>
        /// <returns></returns>
        private int CompareByNameOrInfo(XPTeamItem a_contact1, XPTeamItem a_contact2)
        {
            (string b1, string b2, bool b) = GetCompareValues(a_contact1, a_contact2, m_group.TeamContactSortOrder);

            //Sort empty values last
            int r;
            // A non-empty value always sorts before an empty or null one. Two empty values count
            // as equal, so the name tie-break below decides between them.
            if (!string.IsNullOrEmpty(b1) && string.IsNullOrEmpty(b2))
                r = -1;
            else if (string.IsNullOrEmpty(b1) && !string.IsNullOrEmpty(b2))
                r = 1;
            else if (string.IsNullOrEmpty(b1) && string.IsNullOrEmpty(b2))
                r = 0;
            else
                r = string.Compare(b1, b2, StringComparison.CurrentCultureIgnoreCase);
            
            //If compare has been by name already or is not zero, we are fine.
            if (b || r != 0)
                return r;

            //Additional order by display name if item should not be ordered by name.
            (b1, b2, _) = GetCompareValues(a_contact1, a_contact2, CLSContactSortOrder.ByName);
            // This tie-break does not apply the empty-last rule, so a blank name sorts before any
            // non-blank name.
            return string.Compare(b1, b2, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Gets values to compare based on the chosen sort order. Additionally a flag is
        /// returned that tells whether the values are name values.
        /// </summary>
        /// <param name="a_contact1"></param>
        /// <param name="a_contact2"></param>
        /// <param name="a_sortOrder"></param>
        /// <returns></returns>
        private (string c1, string c2, bool b) GetCompareValues(XPTeamItem a_contact1, 
                                                                XPTeamItem a_contact2,
                                                                CLSContactSortOrder a_sortOrder)         
        {
            string n1;
            string n2;
            bool b = false;

            // The default branch covers Name and any unlisted order. Setting b to true tells the
            // caller that no further name tie-break is needed.
            switch (a_sortOrder)
            {
                case CLSContactSortOrder.ByCity:
                    // A missing field yields null, which the caller treats as empty and sorts
                    // last.
                    n1 = a_contact1.Contact.BaseContact.City?.Value; 
                    n2 = a_contact2.Contact.BaseContact.City?.Value;
                    break;
                case CLSContactSortOrder.ByDepartment:
                    n1 = a_contact1.Contact.BaseContact.Department?.Value;
                    n2 = a_contact2.Contact.BaseContact.Department?.Value;
                    break;
                case CLSContactSortOrder.ByPosition:
                    n1 = a_contact1.Contact.BaseContact.Position?.Value;
                    n2 = a_contact2.Contact.BaseContact.Position?.Value;
                    break;
                case CLSContactSortOrder.ByCompany:
                    n1 = a_contact1.Contact.BaseContact.Company?.Value;
                    n2 = a_contact2.Contact.BaseContact.Company?.Value;
                    break;
                default:
                    n1 = this.GetSortValueByName(a_contact1.Contact);
                    n2 = this.GetSortValueByName(a_contact2.Contact);
                    b = true;
                    break;
            }

            return (n1, n2, b);
        }

        /// <summary>
        /// Builds the name in the same shape the group uses to display it. For FirstName "Anna" and
        /// Name "Berg", FirstNameSurName gives "Anna Berg" and SurNameFirstName gives "Berg Anna".
        /// </summary>
        private string GetSortValueByName(XPContact a_contact)
        {
            string lhs;
            string rhs = string.Empty;
            
            switch (this.m_group.TeamContactDisplayName)
            {
                case CLSContactDisplayNameType.FirstName:
                    // Single-part formats copy the part into rhs, so the blank check below tests
                    // just that one field.
                    lhs = a_contact.BaseContact.FirstName.GetValueOrDefault("");
                    rhs = lhs;
                    break;
                case CLSContactDisplayNameType.FirstNameLongLastNameLong:
                case CLSContactDisplayNameType.FirstNameLongLastnameShort:
                    lhs = a_contact.BaseContact.FirstName.GetValueOrDefault("");
                    rhs = a_contact.BaseContact.Name.GetValueOrDefault("");
                    break;
                case CLSContactDisplayNameType.LastName:
                    lhs = a_contact.BaseContact.Name.GetValueOrDefault("");
                    rhs = lhs;
                    break;
                case CLSContactDisplayNameType.LastNameLongFirstNameLong:
                case CLSContactDisplayNameType.LastNameLongFirstNameShort:
                    lhs = a_contact.BaseContact.Name.GetValueOrDefault("");
                    rhs = a_contact.BaseContact.FirstName.GetValueOrDefault("");
                    break;
                default:
                    // rhs stays empty here, so the blank check always falls back to DisplayName
                    // for unlisted formats.
                    lhs = a_contact.DisplayName;
                    break;
            }

            string s;
            // If either part is blank, DisplayName is used instead of a half-built name such as
            // "Anna ".
            if (string.IsNullOrWhiteSpace(lhs) || string.IsNullOrWhiteSpace(rhs))
                s = a_contact.DisplayName;
            else
                s = string.Join(" ", lhs, rhs).Trim();

            // Company is the last resort when even DisplayName is blank. Appending to a null
            // string yields just the company text.
            if (string.IsNullOrWhiteSpace(s))
                s += a_contact.BaseContact.Company.GetValueOrDefault("");
            
            return s;
        }
    }
}
