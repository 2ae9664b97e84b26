#region Using Directives

using System;
using System.Windows.Input;

#endregion

namespace IxdeRio.Wpf.Common.Commands;

/// <summary>
/// A command that runs a delegate; WPF re-queries CanExecute as it does for its own commands.
/// </summary>
public class DelegateCommand : DelegateCommand<object>
{
    public DelegateCommand(Action execute, Func<bool> canExecute = null)
        : base(_ => execute(), canExecute == null ? null : _ => canExecute())
    {
    }
}

/// <summary>
/// A command that runs a delegate with the command parameter.
/// </summary>
public class DelegateCommand<T> : ICommand
{
    private readonly Action<T> execute;
    private readonly Func<T, bool> canExecute;

    public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
    {
        this.execute = execute;
        this.canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter) => canExecute == null || canExecute(Cast(parameter));

    public void Execute(object parameter) => execute(Cast(parameter));

    private static T Cast(object parameter) => parameter is T value ? value : default;
}
