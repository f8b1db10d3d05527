// Stand-in for WPF's routed commands and keyboard focus (System.Windows.Input, PresentationCore) under Mono: a command
// asks the CommandBindings of its target (no element here has a parent to route on to); without a target, of the
// element with keyboard focus (Keyboard.Focus only records it). No key is pressed, nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows
{
    public interface IInputElement
    {
    }

    public class RoutedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace System.Windows.Input
{
    public abstract class InputGesture
    {
    }

    public class KeyGesture : InputGesture
    {
        public KeyGesture(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
    }

    public delegate void CanExecuteRoutedEventHandler(object sender, CanExecuteRoutedEventArgs e);

    public delegate void ExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e);

    public sealed class CanExecuteRoutedEventArgs : RoutedEventArgs
    {
        internal CanExecuteRoutedEventArgs()
        {
        }

        public bool CanExecute { get; set; }
    }

    public sealed class ExecutedRoutedEventArgs : RoutedEventArgs
    {
        internal ExecutedRoutedEventArgs()
        {
        }
    }

    public class CommandBinding
    {
        public CommandBinding(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            // A null command is kept here, where WPF's CommandBinding throws
            // ArgumentNullException.
            Command = command;
            Executed += executed;
            CanExecute += canExecute;
        }

        public ICommand Command { get; }

        public event ExecutedRoutedEventHandler Executed;

        public event CanExecuteRoutedEventHandler CanExecute;

        /// <summary>As WPF: a CanExecute handler is asked, and its yes ends the route; a binding with only an Executed handler says yes.</summary>
        internal void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CanExecute != null)
            {
                CanExecute(sender, e);
                e.Handled |= e.CanExecute;
            }
            else if (Executed != null)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>Runs the Executed handler when the binding allows it; true when the command was handled.</summary>
        internal bool OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var canExecute = new CanExecuteRoutedEventArgs();
            OnCanExecute(sender, canExecute);
            if (Executed != null && canExecute.CanExecute)
            {
                Executed(sender, e);
                e.Handled = true;
            }
            return e.Handled;
        }
    }

    public sealed class CommandBindingCollection : IEnumerable
    {
        private readonly List<CommandBinding> items = new List<CommandBinding>();

        public int Add(CommandBinding commandBinding)
        {
            items.Add(commandBinding ?? throw new ArgumentNullException(nameof(commandBinding)));
            return items.Count - 1;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class RoutedCommand : ICommand
    {
        public RoutedCommand(string name, Type ownerType)
        {
            // Nothing is checked here, where WPF throws for a null or empty name or a null owner
            // type.
            Name = name;
            OwnerType = ownerType;
        }

        public string Name { get; }

        public Type OwnerType { get; }

        /// <summary>
        /// Handlers added here are only held and never raised in this stub, whereas WPF's
        /// RoutedCommand passes them on to CommandManager.RequerySuggested.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>The bindings of the target that are for this command, with their element.</summary>
        private IEnumerable<KeyValuePair<UIElement, CommandBinding>> Route(IInputElement target)
        {
            if (target is UIElement element)
            {
                foreach (CommandBinding binding in element.CommandBindings)
                {
                    if (binding.Command == this)
                    {
                        yield return new KeyValuePair<UIElement, CommandBinding>(element, binding);
                    }
                }
            }
        }

        public bool CanExecute(object parameter, IInputElement target)
        {
            var e = new CanExecuteRoutedEventArgs();
            foreach (var step in Route(target))
            {
                step.Value.OnCanExecute(step.Key, e);
                if (e.Handled)
                {
                    return e.CanExecute;
                }
            }
            return false;
        }

        public void Execute(object parameter, IInputElement target)
        {
            // The parameter is not passed on, because these args carry no Parameter or Command,
            // unlike WPF's, whose handlers can read both.
            var e = new ExecutedRoutedEventArgs();
            foreach (var step in Route(target))
            {
                if (step.Value.OnExecuted(step.Key, e))
                {
                    return;
                }
            }
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter, Keyboard.FocusedElement);

        void ICommand.Execute(object parameter) => Execute(parameter, Keyboard.FocusedElement);
    }

    public static class Keyboard
    {
        public static IInputElement FocusedElement { get; private set; }

        public static IInputElement Focus(IInputElement element)
        {
            FocusedElement = element;
            return element;
        }

        public static void ClearFocus() => FocusedElement = null;
    }
}
