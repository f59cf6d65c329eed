using System;
using System.Windows.Input;

namespace Common.Utilities
{
    /// <summary>
    /// A command for taps and clicks. A second tap that comes while the first is still within
    /// <see cref="MinimumInterval"/> is dropped, so a double tap doesn't open a page twice.
    /// </summary>
    public class ClickCommand : ICommand
    {
        public static TimeSpan MinimumInterval = TimeSpan.FromMilliseconds(500);

        private readonly Action<object> _Execute;
        private readonly Func<object, bool> _CanExecute;
        private DateTime _LastExecuted = DateTime.MinValue;

        public event EventHandler CanExecuteChanged;

        public ClickCommand(Action execute, Func<bool> canExecute = null)
            : this(o => execute(), canExecute == null ? (Func<object, bool>)null : o => canExecute())
        {
        }

        public ClickCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _CanExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _CanExecute == null || _CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            var now = DateTime.UtcNow;
            if (now - _LastExecuted < MinimumInterval)
                return;
            _LastExecuted = now;
            _Execute(parameter);
        }

        public void ChangeCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
