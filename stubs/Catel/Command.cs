// Stand-in for the command types of the MVVM library (Catel.MVVM), which no registry serves:
// always-executable ICommands around an action. ICommand comes from System.ObjectModel, not WPF.
using System;
using System.Windows.Input;

namespace Catel.MVVM
{
    /// <summary>A command that runs an action with no argument; it can always execute.</summary>
    public class Command : Command<object>
    {
        /// <summary>The parameter is ignored.</summary>
        public Command(Action execute)
            : base(parameter => execute())
        {
        }
    }

    /// <summary>A command that runs an action with a typed argument; it can always execute.</summary>
    public class Command<T> : ICommand
    {
        private readonly Action<T> execute;

        public Command(Action<T> execute)
        {
            this.execute = execute;
        }

        /// <summary>Never raised: the command can always execute.</summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(T parameter)
        {
            execute(parameter);
        }

        /// <summary>Casts the parameter to T (null stays default) and runs the typed form.</summary>
        void ICommand.Execute(object parameter)
        {
            Execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
