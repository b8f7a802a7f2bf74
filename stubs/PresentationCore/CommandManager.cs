// Stand-in for WPF's command requery (not in Mono), so that the view models' WPF commands (MvvmLight's CommandWpf
// RelayCommand, which hands its CanExecuteChanged handlers to RequerySuggested) load and run in tests under Mono. WPF
// re-queries later on its dispatcher; this raises the event at once.
namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested()
        {
            RequerySuggested?.Invoke(null, EventArgs.Empty);
        }
    }
}
