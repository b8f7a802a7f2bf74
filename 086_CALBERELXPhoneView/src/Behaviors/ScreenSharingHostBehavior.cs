/*
 * Sizes a WindowsFormsHost that shows a conversation's screen sharing viewer so that it follows
 * the presenter's aspect ratio inside its parent Grid. Loaded takes the CtrlConversationViewModel
 * from the DataContext, registers the host with it and subscribes to the conversation's
 * XPWdsViewer; Unloaded and OnDetaching undo this. Resizing is driven by the parent Grid's
 * SizeChanged and by the viewer's StateChanged events, and SetSize does nothing until Loaded has
 * set m_viewModel. The presenter aspect ratio is computed on first use and cached in
 * m_screenFactor for the life of the behavior.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Threading;

using GalaSoft.MvvmLight.Threading;

using Microsoft.Xaml.Behaviors;

using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.DesktopSharing;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Behaviors
{
    /// <summary>
    /// Behaviour for attaching the hosting WPF control
    /// to the screen sharing view model
    /// </summary>
    internal sealed class ScreenSharingHostBehavior : Behavior<WindowsFormsHost>
    {
        /// <summary>
        /// Both are set in AssociatedObject_Loaded and cleared on unload or detach; SetSize and the
        /// viewer callbacks read them.
        /// </summary>
        private CtrlConversationViewModel m_viewModel;
        private XPWdsViewer m_viewer;

        #region [Overrides]

        protected override void OnAttached( )
        {
            base.OnAttached( );

            try
            {
                //  Add event handlers
                AssociatedObject.Loaded += AssociatedObject_Loaded;
                AssociatedObject.Unloaded += AssociatedObject_Unloaded;

                // Only the ancestor Grid found at attach time is subscribed; OnDetaching looks it
                // up again to unsubscribe.
                if( AssociatedObject.FindVisualAncestor<Grid>( ) is Grid grid )
                {
                    grid.SizeChanged += AssociatedObject_ParentSizeChanged;
                }
            }
            catch( Exception e )
            {
                Log.Write.ERROR( e );
            }
        }

        protected override void OnDetaching( )
        {
            try
            {
                if( AssociatedObject is WindowsFormsHost associatedObject )
                {
                    associatedObject.Loaded -= AssociatedObject_Loaded;
                    associatedObject.Unloaded -= AssociatedObject_Unloaded;

                    if( associatedObject.FindVisualAncestor<Grid>( ) is Grid grid )
                    {
                        grid.SizeChanged -= AssociatedObject_ParentSizeChanged;
                    }
                }

                m_viewModel = null;

                if( m_viewer != null )
                    m_viewer.EvtViewer -= AssociatedObject_EvtViewer;
                m_viewer = null;
            }
            catch( Exception ex)
            {
                Log.Write.ERROR( ex );
            }
            base.OnDetaching( );
        }

        private void AssociatedObject_Loaded( object a_sender, RoutedEventArgs a_args )
        {
            try
            {
                // Because the assignment sits inside the test, a DataContext of another type
                // leaves m_viewModel null, which keeps SetSize inactive.
                if( ( m_viewModel = AssociatedObject?.DataContext as CtrlConversationViewModel ) == null )
                    return;

                m_viewModel.ScreenSharingHost = AssociatedObject;
                // The viewer is fetched from the conversation on each load; this subscription
                // pairs with the removal in Unloaded.
                m_viewer = m_viewModel.NavigationItem.Conversation.GetWdsViewer( );
                m_viewer.EvtViewer += AssociatedObject_EvtViewer;
            }
            catch( Exception e )
            {
                Log.Write.ERROR( e );
            }
        }

        private void AssociatedObject_Unloaded( object a_sender, RoutedEventArgs a_args )
        {
            try
            {
                if( m_viewModel != null )
                    m_viewModel.ScreenSharingHost = null;

                if( m_viewer != null )
                    m_viewer.EvtViewer -= AssociatedObject_EvtViewer;
            }
            catch( Exception ex )
            {
                Log.Write.ERROR( ex );
            }

            // These are cleared outside the try, so the references are dropped even if
            // unsubscribing threw. m_screenFactor is kept, so a later load reuses the earlier
            // ratio.
            m_viewer = null;
            m_viewModel = null;
        }

        private void AssociatedObject_ParentSizeChanged( object a_sender, SizeChangedEventArgs a_args )
        {
            try
            { 
                // The grid's new size becomes the area available to the host.
                SetSize( a_args.NewSize.Width, a_args.NewSize.Height );
            }
            catch( Exception e )
            {
                Log.Write.ERROR( e );
            }
        }

        private void AssociatedObject_EvtViewer( object a_sender, Atlas.ATEventArg<XPWdsViewer.EnEventParam> a_e )
        {
            // Only StateChanged leads to a resize; every other viewer event is ignored.
            if( a_e.Data != XPWdsViewer.EnEventParam.StateChanged )
                return;

            try
            { 
                // CheckBeginInvokeOnUI runs UpdateSize at once when already on the UI thread and
                // queues it otherwise, so the handler also works when the event arrives on another
                // thread.
                DispatcherHelper.CheckBeginInvokeOnUI( UpdateSize );
            }
            catch( Exception e )
            {
                Log.Write.ERROR( e );
            }

            // ApplicationIdle defers the work until the dispatcher has nothing of higher priority
            // to do. The lambda is async void, so its exceptions are caught inside it, not by the
            // try above.
            Dispatcher.BeginInvoke( DispatcherPriority.ApplicationIdle, new Action( async( ) =>
            {
                try
                {
                    //  Give the desktop sharing time to stabilize
                    await Task.Delay( 1000 );

                    //  Enable smart resizing when the viewer is created
                    if( m_viewer.IsRDPViewerCreated( ) )
                    {
                        // SmartSizing also selects which branch SetSize takes, so it changes how
                        // the next resize behaves.
                        m_viewer.SmartSizing = true;
                    }
                }
                catch( Exception e )
                {
                    Log.Write.ERROR( e );
                }
            } ) );
        }

        private void UpdateSize()
        {
            try
            { 
                if( AssociatedObject?.FindVisualAncestor<Grid>( ) is Grid grid )
                {
                    // Uses the grid's current actual size, the same values a SizeChanged event
                    // would deliver.
                    SetSize( grid.ActualWidth, grid.ActualHeight );
                }
            }
            catch( Exception e )
            {
                Log.Write.ERROR( e );
            }
        }

        private void SetSize( double a_newWidth, double a_newHeight )
        {
            WindowsFormsHost host = AssociatedObject;
            // With no view model, Loaded has not run or the host has been unloaded, so there is no
            // presenter size to size against.
            if( host == null
                ||  m_viewModel == null )
                return;

            //  Calculate screen sharing factor a first time and retain it,
            //  to avoid recalculation with wrong dimensions.
            double sf = GetPresenterScreenSharingFactor( );
            Size sharingPresenterSize = GetscreenSharingPresenterSize( );
            // cf is the parent's width-to-height ratio, compared below with the presenter ratio
            // sf. A zero height gives infinity for a positive width, or NaN for 0/0; NaN fails the
            // comparison and takes the else branch.
            double cf = ( a_newWidth / a_newHeight );

            //  Smaller if presenter is higher than wide
            if( sf < cf )
            {
                // The parent is relatively wider, so the height fills the parent and the width
                // follows the ratio. Example: sf 1.78 (16:9) and a 1000x400 parent give cf 2.5;
                // the height is 400 and the width 1.78*400 = 711, each capped by MaxWidth or
                // MaxHeight.
                double newWidth = sf * a_newHeight;
                double newHeight = a_newHeight;

                //  Take full width unless in smart sizing mode
                if( m_viewer.SmartSizing )
                {
                    host.Width = ( newWidth > host.MaxWidth ) ? host.MaxWidth : newWidth;
                }
                else
                {
                    // Without smart sizing, the host takes the grid's full width instead of the
                    // ratio width, and MaxWidth is not applied.
                    var grid = host.FindVisualAncestor<Grid>( );
                    if( grid != null )
                        host.Width = grid.ActualWidth;
                }
                host.Height = ( newHeight > host.MaxHeight ) ? host.MaxHeight : newHeight;
            }
            else
            {
                // The parent is relatively taller, or the ratios are equal, so the width fills the
                // parent and the height follows the ratio. Example: sf 1.78 and an 800x600 parent
                // give cf 1.33; the width is 800 and the height 800/1.78 = 450.
                double newWidth = a_newWidth;
                double newHeight = ( a_newWidth / sf );

                host.Width = ( newWidth > host.MaxWidth ) ? host.MaxWidth : newWidth;
                //  Keep the aspect ratio in smart sizing mode
                if( m_viewer.SmartSizing )
                {
                    host.Height = ( newHeight > host.MaxHeight ) ? host.MaxHeight : newHeight;
                }
                else
                {
                    // Without smart sizing, the height is the presenter height from
                    // GetscreenSharingPresenterSize, limited to the grid's actual height, rather
                    // than the ratio height.
                    var grid = host.FindVisualAncestor<Grid>( );
                    if( grid != null )
                        host.Height = sharingPresenterSize.Height > grid.ActualHeight 
                                    ? grid.ActualHeight : sharingPresenterSize.Height;
                }
            }

            Log.Write.TRACE(
                "Screen sharing host size: {0:F0};{1:F0} (host actual size: {2:F0};{3:F0}, host factor: {4:F1}, parent size: {5:F0};{6:F0})",
                new object[] { host.Width, host.Height, host.ActualWidth, host.ActualHeight,
                               cf,
                               a_newWidth, a_newHeight } );
        }
        #endregion [Overrides]

        #region [Private methods]
        /// <summary>
        /// NaN marks a ratio not yet computed; once set, the value is reused for as long as the
        /// behavior instance lives.
        /// </summary>
        double m_screenFactor = double.NaN;
        double GetPresenterScreenSharingFactor( )
        {
            if( double.IsNaN( m_screenFactor ) )
            {
                // Falls back to 1 when there is no view model. A presenter size of 0x0 gives 0/0 =
                // NaN, so nothing is cached and the ratio is computed again on the next call.
                m_screenFactor = m_viewModel != null ? m_viewModel.ScreenSharingPresenterSize.Width
                                                     / m_viewModel.ScreenSharingPresenterSize.Height
                                                     : 1;
                // Log this screen sharing aspect ratio
                Log.Write.TRACE(
                                "Screen sharing factor: {0:F1} (presenter size: {1})",
                                new object[] { m_screenFactor, m_viewModel?.ScreenSharingPresenterSize ?? Size.Empty } );

            }

            return m_screenFactor;
        }

        Size GetscreenSharingPresenterSize( )
        {
            // Get maximum available size
            DependencyObject window = AssociatedObject?.FindVisualAncestor<Window>( );

            // Create size with available space
            if( m_viewModel?.NavigationItem?.Conversation?.GetWdsViewer( ) is XPWdsViewer viewer
                &&  window != null )
            {
                // With both a viewer and a window, the size comes from GetScreenSize, using the
                // sharer's desktop size and the window's actual height; otherwise the view model's
                // presenter size is returned.
                return CtrlConversationViewModel.GetScreenSize( viewer.SharerDesktopSize,
                                                                ( ( Window )window ).ActualHeight );
            }

            // But use the size of the presenter
            return m_viewModel.ScreenSharingPresenterSize;
        }
        #endregion [Private methods]
    }
}
