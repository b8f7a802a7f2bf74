using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Picks the normal or the small contact template of the team panel: small for a team shown in one line.
    /// It also measures both templates, so sizes can be computed before items exist (TeamPanelContactSizeConverter).
    /// </summary>
    public sealed class TeamPanelContactDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalContactItemDataTemplate { get; set; }

        public DataTemplate SmallContactItemDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
        {
            var team = ItemsControl.ItemsControlFromItemContainer(a_container)?.DataContext as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
            return team?.Item1.TeamDisplayOptions == CLSDisplayOptions.OneLine ? SmallContactItemDataTemplate : NormalContactItemDataTemplate;
        }

        public Size GetMeasureSizeOfNormalContactItemDataTemplate() => Measure(NormalContactItemDataTemplate);

        public Size GetMeasureSizeOfSmallContactItemDataTemplate() => Measure(SmallContactItemDataTemplate);

        private static Size Measure(DataTemplate a_template)
        {
            if (!(a_template?.LoadContent() is FrameworkElement content))
            {
                return Size.Empty;
            }
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return content.DesiredSize;
        }
    }
}
