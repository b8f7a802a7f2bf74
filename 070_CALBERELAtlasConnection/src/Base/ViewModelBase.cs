/*
 * Supplies property-change notification for view models. OnPropertyChanged takes the caller's
 * member name, the explicit variant takes any name, and both reach one raise point.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.Connection.Base
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string a_propertyName = null)
        {
            OnPropertyChangedExplicit(a_propertyName);
        }


        protected virtual void OnPropertyChangedExplicit(string a_propertyName = null)
        {
            // A handler that throws is logged as a warning and swallowed, so the raising setter
            // carries on.
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
            }
        }
    }
}
