// Stand-in for WPF's Visual and UIElement (PresentationCore) under Mono: the base of every element; nothing is drawn.
namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject
    {
    }
}

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public class UIElement : Media.Visual, IInputElement
    {
        private Input.CommandBindingCollection commandBindings;

        public event Input.KeyEventHandler PreviewKeyDown;

        public Input.CommandBindingCollection CommandBindings => commandBindings ?? (commandBindings = new Input.CommandBindingCollection());

        public Visibility Visibility { get; set; }

        public bool IsEnabled { get; set; } = true;

        public bool Focus() => false;
    }
}
