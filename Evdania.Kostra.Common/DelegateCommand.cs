/*
 * Provides two ICommand implementations that forward Execute to a stored delegate. The non-generic
 * one asks an optional condition in CanExecute and raises CanExecuteChanged only when
 * RaiseCanExecuteChanged is called. The generic one casts the command parameter to T and always
 * reports itself executable.
 */
using System;
using System.Windows.Input;

namespace Evdania.Kostra.Common
{
    /// <summary>
    /// ICommand, der eine Aktion ausführt; ohne Bedingung ist er immer ausführbar.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter is ignored because the condition takes none.
        /// </summary>
        public bool CanExecute(object parameter) => CanExecute();

        public bool CanExecute() => _canExecute == null || _canExecute();

        /// <summary>
        /// Does not check CanExecute itself.
        /// </summary>
        public void Execute(object parameter) => _execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// ICommand, der eine Aktion mit dem Befehlsparameter ausführt.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Empty accessors drop every subscriber, since CanExecute never changes.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// A parameter of another type throws InvalidCastException, and a null parameter throws
        /// when T is a value type.
        /// </summary>
        public void Execute(object parameter) => _execute((T)parameter);
    }
}
