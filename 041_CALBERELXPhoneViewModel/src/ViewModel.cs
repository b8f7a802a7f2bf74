/*
 * Base class for the view models: it gives each subclass a static logger, which is fetched from
 * the master view model singleton on every access.
 */
using System.Windows;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Collection;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.Command;
using MasterViewModel = CALBEREL.XPhone.ViewModel.MasterViewModel;

namespace CALBEREL.XPhone.ViewModel
{
    public class ViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        protected static CALBEREL.Atlas.Log.IATLog Logger { get { return MasterViewModel.Instance.Logger; } }

        public ViewModel()
        {
            
        }
    }
}
