/*
 * Builds a display address such as "First Last<Number@Domain>" from the getters, leaves out
 * missing name parts and passes the result to out_Name; a getter may be invoked several times.
 */
namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    internal class GetName4To
    {
        public static void Execute(
            System.Func<string> get_FirstName,
            System.Func<string> get_LastName,
            System.Func<string> get_Number,
            System.Func<string> get_Domain,
            System.Action<string> out_Name)
        {
            // A first name on its own is dropped: it reaches the final branch, so first name "A"
            // with no last name gives "<Number@Domain>".
            if (!string.IsNullOrEmpty(get_FirstName()) && !string.IsNullOrEmpty(get_LastName()))
            {
                out_Name($"{get_FirstName()} {get_LastName()}<{get_Number()}@{get_Domain()}>");
            }
            else if (string.IsNullOrEmpty(get_FirstName()) && !string.IsNullOrEmpty(get_LastName()))
            {
                out_Name($"{get_LastName()}<{get_Number()}@{get_Domain()}>");
            }
            else
            {
                out_Name($"<{get_Number()}@{get_Domain()}>");
            }
        }
    }
}
