/*
 * Adapts delegates to ICommand for UI binding, and the non-generic type fixes the parameter type
 * to object. A command wraps either a parameterless action or one that takes the parameter, plus
 * an optional predicate. Listeners learn about predicate changes only when OnCanExecuteChanged is
 * called.
 */
using System;
using System.Windows.Input;

namespace BeldeVel.Core.NETStandard.Src;

public class DelegateCommand : DelegateCommand<object>
{
    public DelegateCommand(Action<object> execute) : base(execute)
    {
    }

    public DelegateCommand(Action execute) : base(execute)
    {
    }

    public DelegateCommand(Func<object, bool>? canExecute, Action<object> execute) : base(canExecute, execute)
    {
    }

    public DelegateCommand(Func<object, bool> canExecute, Action execute) : base(canExecute, execute)
    {
    }
}

public class DelegateCommand<T> : ICommand
{
    private readonly Func<T, bool>? _canExecute;
    private readonly Action<T>? _execute;
    private readonly Action? _executeNoParam;

    public DelegateCommand(Action<T>? execute) : this(null, execute)
    {
    }

    public DelegateCommand(Action execute) : this(null, execute)
    {
    }

    public DelegateCommand(Func<T, bool>? canExecute, Action<T>? execute)
    {
        _canExecute = canExecute;
        _execute = execute;
    }

    public DelegateCommand(Func<T, bool>? canExecute, Action execute)
    {
        _canExecute = canExecute;
        _executeNoParam = execute;
    }

    public bool CanExecute(object parameter)
    {
        // With no predicate the command can always execute; otherwise the parameter is cast to T,
        // which throws for a type that doesn't match.
        return _canExecute == null || _canExecute((T) parameter);
    }

    public void Execute(object? parameter = null)
    {
        // The parameterless action wins when it is set; each constructor sets only one of the two
        // actions.
        if (_executeNoParam != null)
            _executeNoParam();
        else
            _execute!((T) parameter!);
    }

    public event EventHandler? CanExecuteChanged;

    public void OnCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
