/*
 * Wraps a delegate pair as a WPF command. Execute runs the required action, CanExecute asks the
 * optional predicate, and change notification rides on the command manager's requery event.
 */
using System;
using System.Windows.Input;

namespace CALBEREL.Atlas.Connection.Base
{
    public class RelayCommand : ICommand
    {
        readonly Action<object> m_execute = null;

        readonly Predicate<object> m_canExecute = null;


        public RelayCommand(Action<object> a_execute)
            : this(a_execute, null)
        {
        }

        public RelayCommand(Action<object> a_execute, Predicate<object> a_canExecute)
        {
            if (a_execute == null)
                throw new ArgumentNullException("a_execute");

            m_execute = a_execute;
            m_canExecute = a_canExecute;
        }

        public bool CanExecute(object a_parameter)
        {
            // With no predicate the command is always enabled; otherwise the predicate's answer
            // for the same parameter decides.
            return m_canExecute == null ? true : m_canExecute(a_parameter);
        }

        public event System.EventHandler CanExecuteChanged
        {
            // Handlers join the global RequerySuggested event, so re-evaluation follows WPF's
            // requery rather than anything raised here.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object a_parameter)
        {
            m_execute(a_parameter);
        }
    }
}
