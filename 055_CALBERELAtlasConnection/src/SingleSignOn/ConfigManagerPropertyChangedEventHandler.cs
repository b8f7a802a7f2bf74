/*
 * Defines a class whose only member is an empty constructor.
 */
namespace CALBEREL.Atlas.Connection.SingleSignOn
{
    internal class ConfigManagerPropertyChangedEventHandler
    {
        public ConfigManagerPropertyChangedEventHandler()
        {
        }
    }
}
