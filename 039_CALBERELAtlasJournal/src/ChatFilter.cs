/*
 * Chat filter choices: All is zero, and Single, Group and Meeting follow as 1 to 3.
 */
namespace CALBEREL.Atlas.Journal
{
    public enum ChatFilter
    {
        All = 0,
        Single,
        Group,
        Meeting
    }
}
