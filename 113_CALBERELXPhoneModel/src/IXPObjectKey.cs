/*
 * Gives an object both a numeric id and an XPObjectKey.
 */
namespace CALBEREL.XPhone.Model
{
    public interface IXPObjectKey
    {
        long ObjectId { get; }
        XPObjectKey ObjectKey { get; }
    }
}
