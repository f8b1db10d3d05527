// Stand-in for System.Windows.Interactivity.Behavior<T> (Blend SDK): a behaviour that is attached to one object of type T.
using System;

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            // Attaching again to the same object throws here; Blend's Behavior ignores that call
            // instead.
            if (this.AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached.");
            }
            this.AssociatedObject = (T)associatedObject;
            this.OnAttached();
        }

        public void Detach()
        {
            if (this.AssociatedObject != null)
            {
                this.OnDetaching();
                this.AssociatedObject = null;
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
