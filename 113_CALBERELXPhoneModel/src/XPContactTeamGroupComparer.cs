/*
 * Orders pairs of a group and its team items by the group's TeamPosition alone; the static
 * Instance lets sorting code reuse one comparer.
 */
using CALBEREL.Atlas.ContactList;

using System;
using System.Collections.Generic;

namespace CALBEREL.XPhone.Model
{
    internal class XPContactTeamGroupComparer : IComparer<Tuple<CLSGroup, Atlas.Model.ATReadOnlyObservableCollection<XPTeamItem>>>
    {
        public static XPContactTeamGroupComparer Instance = new();

        public int Compare(Tuple<CLSGroup, Atlas.Model.ATReadOnlyObservableCollection<XPTeamItem>> a_group1, Tuple<CLSGroup, Atlas.Model.ATReadOnlyObservableCollection<XPTeamItem>> a_group2)
        {
            // Null tuples or groups throw here.
            return a_group1.Item1.TeamPosition.CompareTo(a_group2.Item1.TeamPosition);
        }
    }
}
