// Stands in for Xamarin.Forms.StateSquid: a layout shows the StateView whose StateKey matches its CurrentState in
// place of its own children, and gets its own children back when no StateView matches.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms.StateSquid
{
    /// <summary>
    /// Only None, Loading and Success are defined here; the library's State also has Saving, Error,
    /// Empty and Custom.
    /// </summary>
    public enum State
    {
        None,
        Loading,
        Success
    }

    /// <summary>
    /// Only StateKey is defined here; the library's StateView also has CustomStateKey, RepeatCount
    /// and a Template for the view it repeats.
    /// </summary>
    public class StateView : ContentView
    {
        public static readonly BindableProperty StateKeyProperty =
            BindableProperty.Create(nameof(StateKey), typeof(State), typeof(StateView), State.None);

        public State StateKey
        {
            get => (State)GetValue(StateKeyProperty);
            set => SetValue(StateKeyProperty, value);
        }
    }

    public class SkeletonView : BoxView
    {
    }

    public static class StateLayout
    {
        public static readonly BindableProperty StateViewsProperty =
            BindableProperty.CreateAttached("StateViews", typeof(IList<StateView>), typeof(Layout<View>), null,
                defaultValueCreator: bindable =>
                {
                    var views = new ObservableCollection<StateView>();
                    views.CollectionChanged += (s, e) => ShowState((Layout<View>)bindable);
                    return views;
                });

        public static readonly BindableProperty CurrentStateProperty =
            BindableProperty.CreateAttached("CurrentState", typeof(State), typeof(Layout<View>), State.None,
                propertyChanged: (bindable, oldValue, newValue) => ShowState((Layout<View>)bindable));

        // The layout's own children, kept aside while a StateView stands in their place.
        static readonly BindableProperty OwnChildrenProperty =
            BindableProperty.CreateAttached("OwnChildren", typeof(List<View>), typeof(Layout<View>), null);

        static void ShowState(Layout<View> layout)
        {
            var state = (State)layout.GetValue(CurrentStateProperty);
            var stateView = ((IList<StateView>)layout.GetValue(StateViewsProperty)).FirstOrDefault(v => v.StateKey == state);
            var ownChildren = (List<View>)layout.GetValue(OwnChildrenProperty);

            if (stateView != null)
            {
                if (ownChildren == null)
                    layout.SetValue(OwnChildrenProperty, layout.Children.ToList());
                if (layout.Children.Count == 1 && layout.Children[0] == stateView)
                    return;
                layout.Children.Clear();
                layout.Children.Add(stateView);
            }
            else if (ownChildren != null)
            {
                layout.ClearValue(OwnChildrenProperty);
                layout.Children.Clear();
                foreach (var child in ownChildren)
                    layout.Children.Add(child);
            }
        }
    }
}
