using System;
using System.Windows.Input;

namespace Solmera.Dalnoren
{
    /// <summary>
    /// A command that calls the view model's methods: <c>Execute</c> with the command parameter converted to
    /// <typeparamref name="T"/>, <c>CanExecute</c> with the parameter as it is. In namespace Solmera.Dalnoren so
    /// that view models of the Framework and of the UI pages alike see it.
    /// </summary>
    /// <typeparam name="T">The type of the command parameter.</typeparam>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        /// <summary>
        /// Takes object, not T: CanExecute gets the raw command parameter, unconverted, so a
        /// predicate for an int command sees the string "3" that XAML passes.
        /// </summary>
        private readonly Predicate<object> canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand{T}"/> class that can always execute.
        /// </summary>
        /// <param name="execute">Called when the command executes.</param>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand{T}"/> class.
        /// </summary>
        /// <param name="execute">Called when the command executes.</param>
        /// <param name="canExecute">Tells whether the command can execute; null: always.</param>
        public RelayCommand(Action<T> execute, Predicate<object> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Occurs when WPF asks the commands to check again whether they can execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // The class has no event of its own: handlers are added to WPF's CommandManager, which
            // raises RequerySuggested on input and focus changes;
            // CommandManager.InvalidateRequerySuggested forces a new check.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Tells whether the command can execute.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>True if it can execute.</returns>
        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        /// <summary>
        /// Executes the command with the parameter converted to <typeparamref name="T"/> (a string "3" becomes 3 for
        /// an int command, as XAML command parameters are strings; null becomes the default value).
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public void Execute(object parameter)
        {
            if (parameter == null)
            {
                // For a value type T a null parameter becomes 0 or false, not an error.
                this.execute(default(T));
            }
            else if (parameter is T)
            {
                this.execute((T)parameter);
            }
            else
            {
                // Uses the invariant culture, so "1.5" converts the same way under every UI
                // culture. A parameter that is not IConvertible, or cannot be parsed, throws here.
                this.execute((T)Convert.ChangeType(parameter, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
