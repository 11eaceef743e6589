// Stand-in for Xamarin.CommunityToolkit (ObjectModel): IAsyncCommand and AsyncCommand. Only the members GradskoOko calls.
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Runs a task-returning delegate as a command. Execute does not wait: a failure goes to
    /// onException, or without one is rethrown on the main thread.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<object, bool> _canExecute;
        private readonly Action<Exception> _onException;
        private readonly bool _continueOnCapturedContext;
        private readonly bool _allowsMultipleExecutions;
        private int _executionCount;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null, bool continueOnCapturedContext = false, bool allowsMultipleExecutions = true)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _onException = onException;
            _continueOnCapturedContext = continueOnCapturedContext;
            _allowsMultipleExecutions = allowsMultipleExecutions;
        }

        /// <summary>
        /// This is a plain event that holds its handlers strongly. The toolkit's commands keep
        /// CanExecuteChanged handlers in a weak event manager instead.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool IsExecuting => _executionCount > 0;

        public bool CanExecute(object parameter)
            => (_allowsMultipleExecutions || !IsExecuting) && (_canExecute?.Invoke(parameter) ?? true);

        public async Task ExecuteAsync()
        {
            SetExecutionCount(_executionCount + 1);
            try
            {
                await _execute().ConfigureAwait(_continueOnCapturedContext);
            }
            finally
            {
                SetExecutionCount(_executionCount - 1);
            }
        }

        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync().ConfigureAwait(_continueOnCapturedContext);
            }
            catch (Exception ex)
            {
                if (_onException != null)
                {
                    _onException(ex);
                }
                else
                {
                    var info = ExceptionDispatchInfo.Capture(ex);
                    Device.BeginInvokeOnMainThread(info.Throw);
                }
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        private void SetExecutionCount(int count)
        {
            bool wasExecuting = IsExecuting;
            _executionCount = count;
            // Only a command that refuses overlapping runs changes its CanExecute while running.
            if (!_allowsMultipleExecutions && wasExecuting != IsExecuting)
            {
                RaiseCanExecuteChanged();
            }
        }
    }
}
