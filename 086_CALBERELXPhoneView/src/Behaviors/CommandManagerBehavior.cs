/*
 * Hands the attached element, cast to ICommandManager, to the shared MasterViewModel when the
 * behavior attaches, and clears that element's CommandManager when it detaches. Any exception in
 * either step is logged through the master view model's logger instead of propagating.
 */
using System;
using System.Windows;

using Microsoft.Xaml.Behaviors;

using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Behaviors
{
    public sealed class CommandManagerBehavior : Behavior<FrameworkElement>
    {
        #region Overrides

        protected override void OnAttached( )
        {
            base.OnAttached( );

            try
            { 
                // The "as" cast gives null for an element that does not implement ICommandManager,
                // and SetCommandManager then receives that null.
                MasterViewModel.Instance.SetCommandManager( AssociatedObject as Interfaces.ICommandManager );
            }
            catch( Exception e )
            {
                MasterViewModel.Instance.Logger.ERROR( e );
            }
        }

        protected override void OnDetaching( )
        {
            try
            {
                if( AssociatedObject is Interfaces.ICommandManager manager )
                    manager.CommandManager = null;
            }
            catch( Exception e )
            {
                MasterViewModel.Instance.Logger.ERROR( e );
            }

            base.OnDetaching( );
        }

        #endregion Overrides
    }
}
