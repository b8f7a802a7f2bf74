/*
 * A two-row grid whose first row sizes to its content and whose second row takes the remaining
 * space. Before each measure pass it assigns children to rows in their order, so the first child
 * goes to row 0 and the second to row 1.
 */
using System.Windows;
using System.Windows.Controls;

namespace CALBEREL.XPhone.View.Classes
{
    public class MainWindowNavigationGroupItemGrid : Grid
    {
        public MainWindowNavigationGroupItemGrid()
        {
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            RowDefinitions.Add(new RowDefinition());
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var i = 0;
            foreach (FrameworkElement child in Children)
            {
                SetRow(child, i++);
            }

            return base.MeasureOverride(constraint);
        }
    }
}
