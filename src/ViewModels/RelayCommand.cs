/*
 * Adapts a parameterless action and an optional enable predicate to ICommand, ignoring the command
 * parameter.
 */
using System;
using System.Windows.Input;

namespace AzureStorageManager.ViewModels
{
    class RelayCommand : ICommand
    {
        private Action _action;
        private Func<bool> _func;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Without a predicate, the command is always executable.
        /// </summary>
        public bool CanExecute(object parameter) => _func?.Invoke() ?? true;

        public void Execute(object parameter) => _action?.Invoke();

        /// <summary>
        /// Callers must invoke this whenever the predicate's result may change.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, new EventArgs());

        public RelayCommand(Action act) => _action = act;

        public RelayCommand(Action act, Func<bool> func) : this(act) => _func = func;
    }
}
