/*
 * Keeps the CollectionView's item views in sync with its selection. A view is checked when it is
 * added, and every tracked view is checked again on each selection change. Attaching subscribes to
 * the child and selection events; detaching unsubscribes and forgets the tracked views.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace EldaDor.Behavior
{
    /// <summary>
    /// Puts the item views of a CollectionView into the visual state "Selected" or "Normal", as
    /// their item is the selected one or not.
    /// </summary>
    public class SelectionStateCollectionViewBehavior : BehaviorBase<CollectionView>
    {
        /// <summary>
        /// SelectionChanged gives no views, so the behaviour keeps its own list of realised item
        /// views to walk.
        /// </summary>
        private readonly List<VisualElement> _itemViews = new List<VisualElement>();

        protected override void OnAttachedTo(CollectionView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ChildAdded += OnChildAdded;
            bindable.ChildRemoved += OnChildRemoved;
            bindable.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetachingFrom(CollectionView bindable)
        {
            bindable.ChildAdded -= OnChildAdded;
            bindable.ChildRemoved -= OnChildRemoved;
            bindable.SelectionChanged -= OnSelectionChanged;
            _itemViews.Clear();
            base.OnDetachingFrom(bindable);
        }

        private void OnChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement itemView)
            {
                _itemViews.Add(itemView);
                UpdateState(itemView);
            }
        }

        private void OnChildRemoved(object sender, ElementEventArgs e)
        {
            // A child that is not a VisualElement becomes null here, and Remove then simply
            // returns false.
            _itemViews.Remove(e.Element as VisualElement);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every view is checked, not just the new item's, because the previously selected view
            // must also return to Normal.
            _itemViews.ForEach(UpdateState);
        }

        private void UpdateState(VisualElement itemView)
        {
            // The null check stops an item view without a context from matching a null
            // SelectedItem, since Equals(null, null) is true. The ?. covers a call after
            // detaching.
            var isSelected = itemView.BindingContext != null && Equals(itemView.BindingContext, AssociatedObject?.SelectedItem);
            VisualStateManager.GoToState(itemView, isSelected ? "Selected" : "Normal");
        }
    }
}
