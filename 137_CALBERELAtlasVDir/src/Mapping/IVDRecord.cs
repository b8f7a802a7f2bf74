/*
 * A record of values looked up by key, with one overload that takes an extra parameter.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    public interface IVDRecord
    {
        bool TryGetValue(object a_key, out IVDValue a_value);

        void AddValue(IVDValue a_value);

        bool TryGetValue(object a_key, out IVDValue a_value, object a_param);
    }
}
