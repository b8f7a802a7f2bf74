/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace vc.cppcli.modopts
{
    internal class ThisPointer
    {
        public ThisPointer()
        {
        }
    }
}
