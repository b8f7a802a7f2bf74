using System.Windows;

using CALBEREL.GUI.Windows.Extensions;

namespace CALBEREL.GUI.Windows.Controls
{
    /// <summary>
    /// Countdown window of snipping tool.
    /// </summary>
    public partial class SnippingToolCountdown : Window
    {
        /// <summary>
        /// Screen left coordinate, expressed in physical pixels.
        /// </summary>
        int physicalLeft;

        /// <summary>
        /// Screen top coordinate, expressed in physical pixels.
        /// </summary>
        int physicalTop;

        /// <summary>
        /// Screen width, expressed in physical pixels.
        /// </summary>
        int physicalWidth;

        /// <summary>
        /// Screen height, expressed in physical pixels.
        /// </summary>
        int physicalHeight;

        /// <summary>
        /// The X-axis factor by which a size in one unit space will be multiplied to get its size in the other unit space.
        /// </summary>
        double scaleXRoot;

        /// <summary>
        /// The Y-axis factor by which a size in one unit space will be multiplied to get its size in the other unit space.
        /// </summary>
        double scaleYRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnippingToolCountdown"/> class.
        /// </summary>
        /// <param name="physicalLeft">Screen left coordinate, expressed in physical pixels.</param>
        /// <param name="physicalTop">Screen top coordinate, expressed in physical pixels.</param>
        /// <param name="physicalWidth">Screen width, expressed in physical pixels.</param>
        /// <param name="physicalHeight">Screen height, expressed in physical pixels.</param>
        /// <param name="scaleXRoot">The X-axis factor by which a size in one unit space will be multiplied to get its size in the other unit space.</param>
        /// <param name="scaleYRoot">The Y-axis factor by which a size in one unit space will be multiplied to get its size in the other unit space.</param>
        public SnippingToolCountdown(
            int physicalLeft, int physicalTop, int physicalWidth, int physicalHeight,
            double scaleXRoot, double scaleYRoot)
        {
            InitializeComponent();

            // Screen bounds in physical pixels, kept for positioning once the window handle
            // exists.
            this.physicalLeft = physicalLeft;
            this.physicalTop = physicalTop;
            this.physicalWidth = physicalWidth;
            this.physicalHeight = physicalHeight;

            this.scaleXRoot = scaleXRoot;
            this.scaleYRoot = scaleYRoot;
        }

        /// <summary>
        /// Gets or sets the countdown.
        /// </summary>
        /// <value>
        /// The countdown.
        /// </value>
        public int Countdown
        {
            get
            {
                int countdown = 0;

                // Text that is not a number, including empty text before the first set, reads as
                // 0.
                if (int.TryParse(TextBlock.Text, out countdown))
                    return countdown;
                return 0;
            }

            set
            {
                // A value below 1 closes the window instead of showing 0 or a negative number.
                if (value < 1)
                    Close();
                else
                    TextBlock.Text = value.ToString();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:SourceInitialized" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Centers the window on the screen: half its DIP size times the scale gives physical
            // pixels. For a 1920 wide screen at left 0 and a 200 DIP window at scale 1.5, left is
            // 960 - 150 = 810.
            this.MoveTo(physicalLeft + physicalWidth / 2 - (int)((this.Width / 2) * scaleXRoot),
                physicalTop + physicalHeight / 2 - (int)((this.Height / 2) * scaleYRoot));
            
            // Done here because it needs the window handle, which exists only after the source is
            // initialized.
            this.HideInAppSwitcher();
        }
    }
}
