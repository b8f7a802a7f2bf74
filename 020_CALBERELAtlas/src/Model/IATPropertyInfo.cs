/*
 * Exposes a single ATPropertyInfo through the Property getter.
 */
namespace CALBEREL.Atlas.Model
{
    public interface IATPropertyInfo
    {
        #region Properties

        ATPropertyInfo Property { get; }

        #endregion 
    }
}
