using System;
using System.Windows.Input;

namespace DalviDor.WPF
{
    /// <summary>
    /// Generic Command Class
    /// </summary>
    /// <remarks>
    /// This is provided here for convenience, the actual implementation
    /// is totally up to your application.
    /// 
    /// RelayCommand from older MVVM patterns is very similar and used
    /// more widely, use RelayCommand if you can. This implementation is
    /// provided as an alternative for existing code bases that already
    /// have their mouse clicks defined in various businessObjects and
    /// don't want to change their internal structure.
    /// </remarks>
    public class CommandBase : ICommand
    {
        private Func<object, bool> _canInvoke;
        private Action<object> _invoke;

        /// <summary>
        /// constructor allows passing in execution target for the Command instance and optionally a CanInvoke delegate
        /// </summary>
        /// <param name="canInvoke">optional predicate that determines whether method/Action should fire or not</param>
        /// <param name="execute">delegate to execute</param>
        public CommandBase(Func<object, bool> canInvoke, Action<object> execute)
        {
            _canInvoke = canInvoke;
            _invoke = execute;
        }

        /// <summary>
        /// Execute the provided _Invoke delegate
        /// </summary>
        /// <param name="context">object to pass to the delegate</param>
        public virtual void Execute(object context)
        {
            // A null delegate fails the type test, so Execute then does nothing.
            if (_invoke is Action<object>)
                _invoke(context);
        }

        /// <summary>
        /// Allows checking whether command can fire based on current instance state
        /// </summary>
        /// <param name="context">Context object</param>
        /// <returns>true if the method/Action can fire that it's bound to, false if not</returns>
        public virtual bool CanExecute(object context)
        {
            // A missing predicate means the command is always enabled.
            if (_canInvoke == null)
                return true;

            return _canInvoke(context);
        }

        /// <summary>
        /// Event handler that hooks the external CanExecuteChanged event
        /// and in effect tells the ICommandSource that it should requery
        /// the CanExecute() method.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Tied to CommandManager.RequerySuggested, so WPF rechecks CanExecute on its own after
            // input and focus changes. No manual raise is needed.
            add { CommandManager.RequerySuggested += value; }
            remove {CommandManager.RequerySuggested -= value; }
        }
    }
}
