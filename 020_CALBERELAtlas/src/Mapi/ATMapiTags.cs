/*
 * Declares one part of the partial ATMapiTags class, adding only a public parameterless
 * constructor.
 */
namespace CALBEREL.Atlas.Mapi
{
    public partial class ATMapiTags
    {
        public ATMapiTags()
        {
        }
    }
}
