// Stand-in for Prism (Prism.Core): DelegateCommand. Only the members GradskoOko calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private Func<bool> _canExecute;

        public DelegateCommand(Action execute)
            : this(execute, () => true)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return _canExecute();
        }

        public void Execute()
        {
            _execute();
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        /// <summary>Raised on the context the command was made on (the UI thread), like Prism.</summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (_context != null && _context != SynchronizationContext.Current)
            {
                _context.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Re-raises CanExecuteChanged whenever the owner of the property raises PropertyChanged for it.</summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            Observe(propertyExpression.Body);
            return this;
        }

        /// <summary>The bool property becomes the condition, and is observed.</summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecute = canExecuteExpression.Compile();
            Observe(canExecuteExpression.Body);
            return this;
        }

        private void Observe(Expression body)
        {
            // Only a property read straight off the view model is accepted. Prism also follows a
            // chain such as () => Model.Name, which this stub rejects with ArgumentException.
            // Observing the same property twice just adds a second handler here, where Prism
            // throws ArgumentException.
            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression must name a property, as () => Property.");
            }

            // () => Property in the view model compiles to a member of the constant this.
            if (!((member.Expression as ConstantExpression)?.Value is INotifyPropertyChanged notifier))
            {
                throw new ArgumentException($"{member.Member.Name} is not on an INotifyPropertyChanged object.");
            }

            var name = member.Member.Name;
            notifier.PropertyChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                {
                    RaiseCanExecuteChanged();
                }
            };
        }
    }
}
