using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// Custom grid splitter that is positioned between the call owner and
    /// the conference participants container for pg3.
    /// </summary>
    /// <remarks>
    /// Created for vertical resizing changes in team tooltips.
    /// </remarks>
    public sealed class ParticipantsGridSplitter : GridSplitter
    {
        /// <summary>
        /// The element whose grid row is adjusted. While it is null, drags behave as in a plain
        /// GridSplitter.
        /// </summary>
        public static readonly DependencyProperty ParticipantsProperty = DependencyProperty.Register(
            nameof(Participants),
            typeof(FrameworkElement),
            typeof(ParticipantsGridSplitter)
        );


        public ParticipantsGridSplitter()
        {
            DragDelta += OnDragDelta;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object a_sender, RoutedEventArgs a_args)
        {
        }

        [Description("Gets/Sets the conference participants container element.")]
        [Category("CALBEREL Additional")]
        public FrameworkElement Participants
        {
            get { return (FrameworkElement)GetValue(ParticipantsProperty); }
            set { SetValue(ParticipantsProperty, value); }
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs args)
        {
            if (Participants == null)
            {
                return;
            }

            // Only when the user tries to increase the size of the upper pane (downwards).
            if (args.VerticalChange > 0)
            {
                // Only when the participants container allows to shown more rows.
                if (Participants.ActualHeight >= Participants.DesiredSize.Height)
                {
                    // The CancelDrag method aborts dragging the mouse. This prevents the grid splitter
                    // from increasing the size of the upper pane. However, we still need to enlarge
                    // the size of the lower pane as the user tried to increase the size of the upper pane.
                    // This is because the border of the container that contains the control
                    // (e.g. the PinBoardTile: <Border Grid.Row="3">...</Border>) must be moved.
                    CancelDrag();

                    // The row is adjusted only when the participants' parent is a Grid. Otherwise
                    // the drag is just cancelled.
                    Grid grid = Participants.Parent as Grid;
                    if (grid != null)
                    {
                        // Sets the participants' row to Auto, so it sizes to its content instead
                        // of a dragged pixel height.
                        grid.RowDefinitions[Grid.GetRow(Participants)].Height = new GridLength(1, GridUnitType.Auto);
                    }

                    // Marks this delta handled after the drag has been cancelled.
                    args.Handled = true;
                }
            }
        }
    }
}
