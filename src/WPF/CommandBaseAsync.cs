using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DalviDor.WPF
{
    /// <summary>
    /// Command Class to support Async/await.
    /// </summary>
    /// <remarks>
    /// This is provided here for convenience, the actual implementation
    /// is totally up to your application.
    /// 
    /// </remarks>
    public class CommandBaseAsync : ICommand
    {
        /// <summary>
        /// constructor allows passing in execution target for the Command instance and optionally a CanInvoke delegate
        /// </summary>
        /// <param name="canInvoke">optional predicate that determines whether method/Action should fire or not</param>
        /// <param name="action">delegate to execute</param>
        public CommandBaseAsync(Func<object, bool> canInvoke, Func<object, Task> action)
        {
            CanInvoke = canInvoke;
            Invoke = action;
        }

        /// <summary>
        /// Determines whether command can fire
        /// </summary>
        private Func<object, bool> CanInvoke { get; set; }

        // Action that Execute runs
        private Func<object, Task> Invoke { get; set; }

        /// <summary>
        /// Allows checking whether command can fire
        /// </summary>
        /// <param name="parameter">object to pass to CanInvoke</param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // As in CommandBase, a missing predicate means the command is always enabled.
            if (CanInvoke != null)
                return CanInvoke(parameter);
            else
                return true;
        }

        /// <summary>
        /// Execute the provided Invoke func
        /// </summary>
        /// <param name="parameter">object to pass to Invoke</param>
        public async void Execute(object parameter)
        {
            // A null delegate makes Execute a no-op. CanExecute is not checked here, so callers
            // rely on the binding to honor it.
            if (Invoke != null)
            {
                // async void returns to the caller at the first await, so the UI thread is not
                // blocked while the task runs.
                await Invoke(parameter);
            }
        }

        /// <summary>
        /// change command states
        /// </summary>
        public void RaiseChanged()
        {
            // Not linked to CommandManager, so bound controls recheck CanExecute only when this is
            // called.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event handler that hooks the external CanExecuteChanged event
        /// and in effect tells the ICommandSource that it should requery
        /// the CanExecute() method.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
