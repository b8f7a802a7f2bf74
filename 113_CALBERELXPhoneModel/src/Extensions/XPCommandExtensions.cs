namespace CALBEREL.XPhone.Model.Extensions
{
    public static class XPCommandExtensions
    {
        /// <summary>
        /// Checks if the given <paramref name="a_toolbar"/> has the id <paramref name="a_id"/>.
        /// </summary>
        /// <param name="a_toolbar">The toolbar to check.</param>
        /// <param name="a_id">The id to check the toolbar against.</param>
        /// <param name="a_searchRecursive"><see langword="true"/>&#160;to check if any parent has the given <paramref name="a_id" />;<br />
        /// <see langword="false"/>&#160;to only check the toolbar itself.</param>
        public static bool IsToolbarId( this IXPCommandToolbar a_toolbar, XPCommandToolbarId a_id, bool a_searchRecursive = false )
        {
            // Walks up through ParentToolbar; without a_searchRecursive only the toolbar itself is
            // checked. A null toolbar returns false.
            for ( ; a_toolbar != null; a_toolbar = a_toolbar.ParentToolbar )
            {
                if ( a_toolbar.ToolbarId == a_id )
                {
                    return true;
                }

                if ( !a_searchRecursive )
                {
                    break;
                }
            }

            return false;
        }
    }
}
