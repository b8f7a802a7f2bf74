/*
 * Backs a screen picker that shows a thumbnail of each monitor's current contents and lets the
 * user choose one. Settings and the show request arrive as Messenger messages filtered by
 * MessageToken. A show request lists the screens and then either answers at once with the primary
 * screen or builds one item per screen and sets ScreensReady. Choosing an item through
 * CommandSelect hides the picker and sends back the screen, its resolution-limit flag and the
 * caller's options. They go to the callback from the show request if there is one, otherwise over
 * the Messenger with the same token.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.GUI.Windows.Controls;
using CALBEREL.GUI.Windows.Extensions;
using CALBEREL.GUI.Windows.Screen;

namespace CALBEREL.GUI.Windows.ViewModels
{
    internal class ScreenSelectionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Callback from the latest show request; when it is null, results are sent over the
        /// Messenger instead.
        /// </summary>
        Action<ScreenSelectionMessageSelected> actionSelected;

        object messageToken;

        /// <summary>
        /// Caller's options from the latest show request, handed back unchanged with the selection
        /// result.
        /// </summary>
        Dictionary<string, object> options;

        UIElement placementTarget;

        List<ScreenSelectionItem> screens;

        /// <summary>
        /// Backing field for ScreensReady, which tells the view when the item list is complete and
        /// the picker may be shown.
        /// </summary>
        bool screensReady;

        public ScreenSelectionViewModel()
        {
            actionSelected = null;

            CommandSelect = new RelayCommand<ScreenSelectionItem>(ExecuteCommandSelect);

            ItemHeight = 90;
            ItemWidth  = 160;
            ItemStretch = ScreenSelectionItemStretch.Automatic;

            MessageToken = null;
            Orientation  = Orientation.Vertical;
            PlacementTarget = null;
            ResolutionLimit = 0;
            // ResolutionLimit starts at 0, and the variance is a percentage used both for the
            // resolution check and for the thumbnail aspect-ratio band below.
            ResolutionLimitAllowedVariance = ScreenSelectionControl.DEFAULT_RESOLUTION_LIMIT_ALLOWED_VARIANCE;

            Screens = new List<ScreenSelectionItem>();
            ScreensReady = false;
        }

        public double ItemHeight { get; internal set; }

        public double ItemWidth { get; internal set; }

        public ScreenSelectionItemStretch ItemStretch { get; internal set; }

        /// <summary>
        /// Both icon dimensions derive from ItemHeight, so the info icon is square at one third of
        /// the item height, e.g. 30 for the default 90.
        /// </summary>
        public double ItemInfoIconHeight
        {
            get
            {
                return ItemHeight / 3;
            }
        }

        public double ItemInfoIconWidth
        {
            get
            {
                return ItemHeight / 3;
            }
        }

        /// <summary>
        /// Horizontal layout grows in rows as screens are added: more than 5 screens give 3 rows, 4
        /// or 5 give 2, up to 3 give one. Vertical layout is always capped at 3 item heights.
        /// </summary>
        public double MaxHeight
        {
            get
            {
                if (Orientation == Orientation.Horizontal)
                {
                    if (screens.Count > 5)
                    {
                        return ItemHeight * 3;
                    }
                    else if (screens.Count > 3)
                    {
                        return ItemHeight * 2;
                    }
                    else
                    {
                        return ItemHeight;
                    }
                }
                else
                {
                    return ItemHeight * 3;
                }
            }
        }

        /// <summary>
        /// Mirror of MaxHeight: horizontal is capped at 3 item widths, and vertical grows in
        /// columns (3 for more than 5 screens, 2 for 4 or 5, else 1).
        /// </summary>
        public double MaxWidth
        {
            get
            {
                if (Orientation == Orientation.Horizontal)
                {
                    return ItemWidth * 3;
                }
                else
                {
                    if (screens.Count > 5)
                    {
                        return ItemWidth * 3;
                    }
                    else if (screens.Count > 3)
                    {
                        return ItemWidth * 2;
                    }
                    else
                    {
                        return ItemWidth;
                    }
                }
            }
        }

        public object MessageToken
        {
            get
            {
                return (messageToken);
            }

            internal set
            {
                // The old token must be unregistered before the field changes, because
                // UnregisterMessenger reads MessageToken; registration then uses the new value. A
                // null token leaves the view model listening to nothing.
                UnregisterMessenger();

                messageToken = value;

                RegisterMessenger();
            }
        }

        public Orientation Orientation { get; internal set; }

        public UIElement PlacementTarget
        {
            get
            {
                return (placementTarget);
            }

            internal set
            {
                if (placementTarget != value)
                {
                    placementTarget = value;

                    OnPropertyChanged(nameof(PlacementTarget));
                }
            }
        }

        public int ResolutionLimit { get; internal set; }

        public int ResolutionLimitAllowedVariance { get; internal set; }

        public List<ScreenSelectionItem> Screens
        {
            get
            {
                return (screens);
            }

            private set
            {
                screens = value;

                // MaxHeight and MaxWidth depend on the screen count, so they are raised together
                // with Screens.
                OnPropertyChanged(nameof(Screens));
                OnPropertyChanged(nameof(MaxHeight));
                OnPropertyChanged(nameof(MaxWidth));
            }
        }

        public bool ScreensReady
        {
            get
            {
                return (screensReady);
            }

            private set
            {
                // Raises PropertyChanged only on a real change, so repeated resets to false do not
                // notify.
                if (!screensReady.Equals(value))
                {
                    screensReady = value;

                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CommandSelect { get; private set; }

        private void ExecuteCommandSelect(ScreenSelectionItem screen)
        {
            // Takes the options and clears the field in one atomic step, so only the first
            // selection after a show request receives them; a later one gets null.
            Dictionary<string, object> optionsCopy = Interlocked.Exchange(ref options, null);

            // Clearing ScreensReady hides the picker before the result is delivered.
            ScreensReady = false;

            var message = new ScreenSelectionMessageSelected(screen.ScreenInfo, screen.IsResolutionLimitExceeded, optionsCopy);
            if (actionSelected != null)
            {
                actionSelected(message);
            }
            else
            {
                Messenger.Default.Send(message, MessageToken);
            }
        }

        private async Task ExecuteMessageShow(Action<ScreenSelectionMessageSelected> actionSelected, Dictionary<string, object> options, UIElement placementTarget)
        {
            // Stored on the instance so that ExecuteCommandSelect, which runs later from the view,
            // can reach the same callback and options.
            this.actionSelected = actionSelected;
            this.options = options;

            // Hides any previous list while screens are gathered asynchronously.
            ScreensReady = false;

            List<ScreenInfo> screens = await ScreenInfos.GetAllScreensAsync();

            screens = screens.SortByPositions();

            // No choice is offered when there is only one screen or when every screen exceeds the
            // resolution limit; the primary screen is returned directly and no items are built.
            if ((screens.Count < 2) || (screens.Count(s => !s.IsResolutionLimitExceeded(ResolutionLimit, ResolutionLimitAllowedVariance)).Equals(0)))
            {
                var message = new ScreenSelectionMessageSelected(screens.GetPrimary(),
                                                                 screens.GetPrimary().IsResolutionLimitExceeded(ResolutionLimit, ResolutionLimitAllowedVariance),
                                                                 options);
                if (this.actionSelected != null)
                {
                    this.actionSelected(message);
                }
                else
                {
                    Messenger.Default.Send(message, MessageToken);
                }
            }
            else
            {
                // Set before the items are built, so the popup can be anchored before ScreensReady
                // turns true.
                PlacementTarget = placementTarget;

                double aspectRatio = (ItemWidth / ItemHeight);

                // Tolerance band around the item aspect ratio. With 160 by 90 items the ratio is
                // about 1.778, and a variance of 10 gives a band of about 1.600 to 1.956.
                double aspectRatioVariance = aspectRatio * ResolutionLimitAllowedVariance / 100;

                List<ScreenSelectionItem> screensTmp = new List<ScreenSelectionItem>();
                foreach (ScreenInfo screen in screens)
                {
                        // Take screenshot without mouse cursor
                    using (System.Drawing.Bitmap hBitmap = screen.GetScreenshot(false))
                    {
                        // A screen whose screenshot failed or had no size gets no item, so the
                        // list can hold fewer entries than there are screens.
                        if (hBitmap != null)
                        {
                                // Calculate the best width and height for selection item's thumbnail
                            int width = hBitmap.Width;
                            int height = hBitmap.Height;
                            // Fits the longer side to the item and scales the other in proportion.
                            // Example: 1920 by 1080 becomes 160 by 90. A 1080 by 1920 portrait
                            // screen becomes width 1080 * 90 / 1920 = 50.625, truncated to 50, by
                            // height 90.
                            if (width > height)
                            {
                                height = (int)(height * ItemWidth / width);
                                width = (int)ItemWidth;
                            }
                            else
                            {
                                width = (int)(width * ItemHeight / height);
                                height = (int)ItemHeight;
                            }

                            // The abort callback and the null data pointer are what
                            // GetThumbnailImage expects when no abort is wanted; the using
                            // disposes the GDI+ image once the brush has been built from it.
                            using (System.Drawing.Image thumbnail = hBitmap.GetThumbnailImage(width,
                                                                                              height,
                                                                                              () => false,
                                                                                              System.IntPtr.Zero))
                            {
                                    // Calculate how well selection item matches the screen's thumbnail aspect ratio
                                double thumbnailAspectRatio = ((double)width / (double)height);

                                // In Automatic mode a thumbnail ratio outside the band gets
                                // Uniform, which letterboxes it, and one inside gets
                                // UniformToFill. For example, 1.778 fills, while the portrait
                                // ratio 50 / 90 ≈ 0.556 is letterboxed. Any other ItemStretch
                                // value is cast to Stretch by its numeric value.
                                screensTmp.Add(new ScreenSelectionItem()
                                {
                                        // Set background
                                    Background = new ImageBrush(thumbnail.ToBitmapSource())
                                    {
                                            // Set stretch option
                                        Stretch = ItemStretch == ScreenSelectionItemStretch.Automatic ? (thumbnailAspectRatio < (aspectRatio - aspectRatioVariance) || thumbnailAspectRatio > (aspectRatio + aspectRatioVariance) ? Stretch.Uniform : Stretch.UniformToFill) : (Stretch)ItemStretch
                                    },

                                        // Set resolution limit flag
                                    IsResolutionLimitExceeded = screen.IsResolutionLimitExceeded(ResolutionLimit, ResolutionLimitAllowedVariance),

                                        // Set screen information
                                    ScreenInfo = screen
                                });
                            }
                        }
                    }
                }
                // The new list is assigned in one step, so bindings see the complete set together
                // with updated MaxHeight and MaxWidth.
                Screens = screensTmp;

                ScreensReady = true;
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot make it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void UnregisterMessenger()
        {
            // Each message type must be unregistered for this token, mirroring RegisterMessenger,
            // or the old token would keep driving this instance.
            if (MessageToken != null)
            {
                Messenger.Default.Unregister<ScreenSelectionMessageItemHeightChanged>(this, MessageToken);
                Messenger.Default.Unregister<ScreenSelectionMessageItemWidthChanged>(this, MessageToken);
                Messenger.Default.Unregister<ScreenSelectionMessageItemStretchChanged>(this, MessageToken);
                Messenger.Default.Unregister<ScreenSelectionMessageMessageTokenChanged> (this, MessageToken);
                Messenger.Default.Unregister<ScreenSelectionMessageOrientationChanged>(this, MessageToken);
                Messenger.Default.Unregister<ScreenSelectionMessageResolutionLimitChanged>(this, MessageToken);
                Messenger.Default.Unregister<ScreenSelectionMessageResolutionLimitAllowedVarianceChanged>(this, MessageToken);
                Messenger.Default.Unregister<ScreenSelectionMessageShow>(this, MessageToken);
            }
        }

        private void RegisterMessenger()
        {
            // Every handler is bound to the current token, so only senders using that token reach
            // this instance.
            if (MessageToken != null)
            {
                Messenger.Default.Register<ScreenSelectionMessageItemHeightChanged>(this, MessageToken,
                                                                                    (m) =>
                                                                                    {
                                                                                        ItemHeight = m.ItemHeight;
                                                                                    });

                Messenger.Default.Register<ScreenSelectionMessageItemWidthChanged>(this, MessageToken,
                                                                                   (m) =>
                                                                                   {
                                                                                       ItemWidth = m.ItemWidth;
                                                                                   });

                Messenger.Default.Register<ScreenSelectionMessageItemStretchChanged>(this, MessageToken,
                                                                                     (m) =>
                                                                                     {
                                                                                         ItemStretch = m.ItemStretch;
                                                                                     });

                // A token-change message re-enters the MessageToken setter, which moves all of
                // these registrations to the new token.
                Messenger.Default.Register<ScreenSelectionMessageMessageTokenChanged>(this, MessageToken,
                                                                                      (m) =>
                                                                                      {
                                                                                          MessageToken = m.MessageToken;
                                                                                      });

                Messenger.Default.Register<ScreenSelectionMessageOrientationChanged>(this, MessageToken,
                                                                                     (m) =>
                                                                                     {
                                                                                         Orientation = m.Orientation;
                                                                                     });

                Messenger.Default.Register<ScreenSelectionMessageResolutionLimitChanged>(this, MessageToken,
                                                                                         (m) =>
                                                                                         {
                                                                                             ResolutionLimit = m.ResolutionLimit;
                                                                                         });

                Messenger.Default.Register<ScreenSelectionMessageResolutionLimitAllowedVarianceChanged>(this, MessageToken,
                                                                                                         (m) =>
                                                                                                         {
                                                                                                             ResolutionLimitAllowedVariance = m.ResolutionLimitAllowedVariance;
                                                                                                         });

                // The show handler is an async lambda. The Messenger does not wait for it, and the
                // result arrives later through the callback or a Selected message.
                Messenger.Default.Register<ScreenSelectionMessageShow>(this, MessageToken,
                                                                       async (m) =>
                                                                       {
                                                                           await ExecuteMessageShow(m.ActionSelected, m.Options, m.PlacementTarget);
                                                                       });
            }
        }
    }
}
