/*
 * Deletes stored passwords and checks whether one exists by key, forwarding each call to
 * ATCredentialStoreWrapper.
 */
namespace CALBEREL.Atlas.Connection
{
  public static class ATCredentialStore
  {
    public static void DeletePassword(string a_key)
    {
      ATCredentialStoreWrapper.DeletePassword(a_key);
    }

    public static bool ExistsPassword(string a_key)
    {
      return ATCredentialStoreWrapper.ExistsPassword(a_key);
    }
  }
}
