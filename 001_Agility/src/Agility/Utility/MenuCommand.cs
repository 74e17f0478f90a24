using System;
using System.Windows.Input;

namespace Agility.Utility
{
    /// <summary>
    /// The command of a menu item: runs its action, always enabled.
    /// </summary>
    public class MenuCommand : ICommand
    {
        private readonly Action _action;

        public MenuCommand(Action action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _action();
        }
    }
}
