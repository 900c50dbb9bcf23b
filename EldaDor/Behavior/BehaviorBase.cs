/*
 * Lets a Xamarin.Forms behavior share its control's BindingContext, so bindings declared on the
 * behavior resolve against the same view model. Attaching stores the control, copies any non-null
 * context and subscribes to later changes, and each change copies the context again.
 */
using System;
using Xamarin.Forms;

namespace EldaDor.Behavior
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        protected T AssociatedObject
        {
            get;
            private set;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unsubscribing before clearing AssociatedObject keeps a late context change from
            // reading a null control.
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
