// Stand-in for WPF's TextBox and its binding expression (PresentationFramework) under Mono: the text is held; no binding is made, so there is nothing to update.
namespace System.Windows.Data
{
    public abstract class BindingExpressionBase
    {
        public virtual void UpdateSource()
        {
        }
    }

    public sealed class BindingExpression : BindingExpressionBase
    {
    }
}

namespace System.Windows.Controls
{
    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox));

        public string Text { get; set; } = string.Empty;
    }
}
