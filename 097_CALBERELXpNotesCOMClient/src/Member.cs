/*
 * Plain row for the meeting options member list, filled by the view model's Initialize and read
 * back by SaveChanges; it raises no change notifications.
 */
using CALBEREL.Atlas;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CALBEREL.XpNotesCOMClient
{
    public class Member
    {            
        public string MemberName { get; set; }

        public bool IsModerator { get; set; }

        public bool IsModeratorReadOnly { get; set; }

        public List<CALBEREL.Atlas.ATUri> MemberEmail { get; set; }

        public bool IsOrganizer { get; set; }
    }
}
