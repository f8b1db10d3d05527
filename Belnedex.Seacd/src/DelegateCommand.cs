/*
 * ICommand built from delegates. CanExecute and Execute call them with the command parameter.
 * CanExecuteChanged handlers are handed to CommandManager.RequerySuggested, so WPF asks CanExecute
 * again each time it requeries commands.
 */
using System;
using System.Windows.Input;

namespace Belnedex.Seacd
{
    /// <summary>
    /// 実行可否と実行の処理を渡して作るコマンド。実行可否は WPF の再評価（CommandManager.RequerySuggested）のたびに問い合わせる。
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Func<object, bool> canExecute;
        private readonly Action<object> execute;

        /// <summary>
        /// The parameterless delegates are wrapped so that they ignore the parameter.
        /// </summary>
        public DelegateCommand(Func<bool> canExecuteAction, Action ExecuteAction)
            : this(parameter => canExecuteAction(), parameter => ExecuteAction())
        {
        }

        public DelegateCommand(Func<object, bool> canExecute, Action<object> execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null canExecute means the command can always run.
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
