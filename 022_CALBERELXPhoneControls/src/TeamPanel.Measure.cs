/*
 * Adapts the team list to the width it is measured against during each WPF measure pass. It caps
 * the list box width, switches one-column mode when the width is below a value read from the
 * template resources, sizes each generated item container, and gives clipped item text a tooltip.
 * It also schedules the selected item to scroll into view. Exceptions are turned into
 * ErrorMessage, and every path ends in the base measurement.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// TeamPanel control represents an items control which displays XPhone Team contacts.
    /// </summary>
    public sealed partial class TeamPanel : Control
    {
        protected override Size MeasureOverride(Size a_constraint)
        {
            try
            {
                if (m_teamsListBox != null)
                {
                    if (GetTemplateChild("ContactsLayout") is Grid || GetTemplateChild("ContactsLayout") is Canvas)
                    {
                        var teamsLayout = GetTemplateChild("TeamsLayout") as Grid;
                        if (teamsLayout != null)
                        {
                            CommandsMenu menu = TeamPanelCommandsMenu;
                            // A column 1 width of zero means the layout has not been arranged yet,
                            // so the width arithmetic below would be meaningless and is skipped.
                            if (menu == null || Math.Abs(teamsLayout.ColumnDefinitions[1].ActualWidth) < double.Epsilon)
                            {
                                return base.MeasureOverride(a_constraint);
                            }
                            // Example: a width of 1200, a menu of 100 with 5+5 margins, columns of
                            // 40 and 30 and layout margins of 10+10 leave 1200-110-70-20 = 1000.
                            var teamListBoxActualWidth = a_constraint.Width - menu.ActualWidth - menu.Margin.Left - menu.Margin.Right - teamsLayout.ColumnDefinitions[1].ActualWidth - teamsLayout.ColumnDefinitions[2].ActualWidth - teamsLayout.Margin.Left - teamsLayout.Margin.Right;
                            // At 500 or less, MaxWidth keeps its previous value.
                            if (teamListBoxActualWidth > 500)
                            {
                                m_teamsListBox.MaxWidth = teamListBoxActualWidth;
                            }

                            var oneColumnWidth = OneColumnWidth();
                            // When the resource is missing, OneColumnWidth returns 0, so
                            // IsOneColumn stays false for any non-negative width.
                            IsOneColumn = a_constraint.Width < oneColumnWidth;


                            ListBoxItem selectedItem = null;
                            foreach (var teamItem in m_teamsListBox.Items)
                            {
                                // Items without a generated container, such as virtualized ones,
                                // return null here and are skipped.
                                if (m_teamsListBox.ItemContainerGenerator.ContainerFromItem(teamItem) is ListBoxItem containerContainer)
                                {
                                    // NaN restores automatic width in multi-column mode.
                                    containerContainer.Width = IsOneColumn ? OneColumnTeamPanelItemWidth : double.NaN;

                                    // If several containers are selected, the last one found wins.
                                    if (containerContainer.IsSelected)
                                    {
                                        selectedItem = containerContainer;
                                    }

                                    var txtBlock = containerContainer.FindVisualChild<TextBlock>();
                                    if (txtBlock != null)
                                    {
                                        // Measuring with infinite space yields the untrimmed text
                                        // width, so a larger desired width than actual width means
                                        // the text is clipped. Only then is the full non-empty
                                        // text shown as a tooltip.
                                        txtBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                        ToolTipService.SetToolTip(containerContainer, txtBlock.ActualWidth < txtBlock.DesiredSize.Width ? string.IsNullOrEmpty(txtBlock.Text) ? null : txtBlock.Text : null);
                                    }
                                }
                            }
                            if (selectedItem != null)
                            {
                                // ContextIdle defers scrolling until the current layout work has
                                // finished, instead of running it inside this measure pass.
                                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                                {
                                    selectedItem.BringIntoView();
                                }));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Log.Team);
            }
            return base.MeasureOverride(a_constraint);
        }
        private int OneColumnWidth()
        {
            if (!Template.Resources.Contains("OneColumnIntWidth"))
            {
                return 0;
            }
            // The resource must be a boxed int; any other type throws here, and MeasureOverride's
            // handler catches it.
            return (int)Template.Resources["OneColumnIntWidth"];
        }
    }
}
