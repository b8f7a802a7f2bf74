/*
 * Decides from a tree node's depth what it shows: levels 0 and 1 take images, level 2 takes check
 * boxes, and deeper nodes take neither.
 */
using System.Windows.Forms;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4TreeNode
    {
        public static bool IsNodeLevelWithImages(this TreeNode a_node)
        {
            return a_node.Level == 0 || a_node.Level == 1;
        }

        public static bool IsNodeLevelWithCheckBoxes(this TreeNode a_node)
        {
            return a_node.Level == 2;
        }
    }
}
