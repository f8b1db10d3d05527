/*
 * Makes an editable text box select all of its text whenever it gains focus. A mouse press on an
 * unfocused editable box is swallowed and turned into a plain focus call, so the click does not
 * place the caret and undo the selection that GotFocus just made.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Belnedex.Seacd.View
{
    internal class TextBoxSelectAllBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.GotFocus += this.associatedObject_GotFocus;
            this.AssociatedObject.PreviewMouseDown += this.associatedObject_PreviewMouseDown;
        }
        
        protected override void OnDetaching()
        {
            this.AssociatedObject.GotFocus -= this.associatedObject_GotFocus;
            this.AssociatedObject.PreviewMouseDown -= this.associatedObject_PreviewMouseDown;

            base.OnDetaching();
        }

        private void associatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox.IsReadOnly == false)
            {
                textBox.SelectAll();
            }
        }

        private void associatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if ((textBox.IsReadOnly == false) && (textBox.IsFocused == false))
            {
                // Marking the press handled keeps the box's own mouse handling from moving the
                // caret. Focus then raises GotFocus, which selects everything.
                e.Handled = true;
                textBox.Focus();
            }
        }
    }
}
