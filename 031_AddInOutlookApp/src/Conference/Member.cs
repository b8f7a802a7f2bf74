/*
 * Holds one conference participant's name, email and flags for moderator, read-only moderator and
 * organizer, as plain settable properties with no logic.
 */
namespace AddInOutlookApp.Conference
{
    public class Member
    {
        public Member() { }
        public string MemberName { get; set; }
        public bool IsModerator { get; set; }
        public bool IsModeratorReadOnly { get; set; }

        public string MemberEmail { get; set; }

        public bool IsOrganizer { get; set; }
    }
}
