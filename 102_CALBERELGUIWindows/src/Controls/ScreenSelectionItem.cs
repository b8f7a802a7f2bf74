using System.Windows;
using System.Windows.Controls;

using CALBEREL.GUI.Windows.Screen;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Item of screen selection container.
    /// </summary>
    internal class ScreenSelectionItem : Button
    {
        /// <summary>
        ///  Identifies the <see cref="IsResolutionLimitExceeded"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="IsResolutionLimitExceeded"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty IsResolutionLimitExceededProperty = DependencyProperty.Register(
            "IsResolutionLimitExceeded",
            typeof(bool),
            typeof(ScreenSelectionItem),
            new FrameworkPropertyMetadata(
                false)
            );
        /// <summary>
        /// Gets or sets whether limit of item resolution exceeded.
        /// </summary>
        /// <value>Default value is <i>false</i>.</value>
        public bool IsResolutionLimitExceeded
        {
            get
            {
                // Defaults to false; nothing in this class sets it.
                return (bool)GetValue(IsResolutionLimitExceededProperty);
            }
            set
            {
                SetValue(IsResolutionLimitExceededProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the information about the screen.
        /// </summary>
        /// <value>
        /// Information about the screen.
        /// </value>
        public ScreenInfo ScreenInfo { get; set; }
    }
}
