/*
 * ICommand implementations that run a delegate and answer CanExecute from an optional predicate.
 * The answer is cached in IsEnabled, which raises CanExecuteChanged when it flips. The generic
 * form casts the command parameter to T before calling the handler and the predicate.
 */
using System;
using System.Windows.Input;

namespace SurgeonApp.Common.Helpers
{
    public class RelayCommand : ICommand
    {
        readonly Func<bool> canExecute;
        readonly Action handler;

        bool isEnabled;

        public RelayCommand(Action handler, Func<bool> canExecute = null)
        {
            this.handler = handler;
            this.canExecute = canExecute;

            // With a predicate, isEnabled starts false until the first CanExecute call evaluates
            // it.
            if (canExecute == null)
            {
                isEnabled = true;
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value != isEnabled)
                {
                    isEnabled = value;

                    if (CanExecuteChanged != null)
                    {
                        CanExecuteChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            if (canExecute != null)
            {
                // Evaluating the predicate updates IsEnabled, which raises CanExecuteChanged if
                // the answer changed, so a check can itself fire the event. When a predicate
                // exists, a value set directly on IsEnabled is overwritten here.
                IsEnabled = canExecute();
            }

            return IsEnabled;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // CanExecute is not consulted here, and the parameter is ignored.
            handler();
        }

        /// <summary>
        /// Raises the event unconditionally, unlike the IsEnabled setter, so bound controls query
        /// CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class RelayCommand<T> : ICommand
    {
        readonly Action<T> handler;
        readonly Func<T, bool> canExecute;

        /// <summary>
        /// Starts true even when a predicate is given, until CanExecute runs the predicate.
        /// </summary>
        bool isEnabled = true;

        public RelayCommand(Action<T> handler, Func<T, bool> canExecute = null)
        {
            this.handler = handler;
            this.canExecute = canExecute;

            if (canExecute == null)
            {
                isEnabled = true;
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (value != isEnabled)
                {
                    isEnabled = value;

                    if (CanExecuteChanged != null)
                    {
                        CanExecuteChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            if (canExecute != null)
            {
                // The parameter is cast to T; a null parameter with a value-type T throws
                // NullReferenceException, and a mismatched type throws InvalidCastException.
                IsEnabled = canExecute((T)parameter);
            }

            return IsEnabled;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            handler((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
