// Stands in for CommunityToolkit.Maui.Layouts.StateContainer: attached properties on a layout
// that swap its children for the StateViews entry whose StateView.StateKey equals CurrentState.
// With no state, or no entry for it, the layout shows the children it had of its own.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Layouts;

public static class StateContainer
{
    public static readonly BindableProperty CurrentStateProperty =
        BindableProperty.CreateAttached("CurrentState", typeof(string), typeof(StateContainer), null,
            propertyChanged: (bindable, oldValue, newValue) => Refresh(bindable));

    public static readonly BindableProperty StateViewsProperty =
        BindableProperty.CreateAttached("StateViews", typeof(IList<View>), typeof(StateContainer), null,
            defaultValueCreator: CreateStateViews);

    /// <summary>The layout's own children, taken when it first switches to a state view.</summary>
    static readonly BindableProperty DefaultViewsProperty =
        BindableProperty.CreateAttached("DefaultViews", typeof(IList<IView>), typeof(StateContainer), null);

    public static string GetCurrentState(BindableObject layout) => (string)layout.GetValue(CurrentStateProperty);

    public static void SetCurrentState(BindableObject layout, string value) => layout.SetValue(CurrentStateProperty, value);

    public static IList<View> GetStateViews(BindableObject layout) => (IList<View>)layout.GetValue(StateViewsProperty);

    static object CreateStateViews(BindableObject layout)
    {
        var views = new ObservableCollection<View>();
        views.CollectionChanged += (sender, args) => Refresh(layout);
        return views;
    }

    static void Refresh(BindableObject bindable)
    {
        if (bindable is not Layout layout)
        {
            return;
        }

        var state = GetCurrentState(layout);
        var stateView = string.IsNullOrEmpty(state)
            ? null
            : GetStateViews(layout).FirstOrDefault(view => StateView.GetStateKey(view) == state);

        var defaultViews = (IList<IView>?)layout.GetValue(DefaultViewsProperty);
        if (defaultViews is null)
        {
            if (stateView is null)
            {
                return;
            }

            defaultViews = layout.Children.ToList();
            layout.SetValue(DefaultViewsProperty, defaultViews);
        }

        IList<IView> shown = stateView is null ? defaultViews : [stateView];
        if (layout.Children.SequenceEqual(shown))
        {
            return;
        }

        layout.Children.Clear();
        foreach (var view in shown)
        {
            layout.Children.Add(view);
        }
    }
}
