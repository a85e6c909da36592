// Stands in for CommunityToolkit.Maui.Layouts.StateView: the StateKey attached property that
// names the state a view in StateContainer.StateViews belongs to.
namespace CommunityToolkit.Maui.Layouts;

public static class StateView
{
    public static readonly BindableProperty StateKeyProperty =
        BindableProperty.CreateAttached("StateKey", typeof(string), typeof(StateView), null);

    public static string GetStateKey(BindableObject view) => (string)view.GetValue(StateKeyProperty);

    public static void SetStateKey(BindableObject view, string value) => view.SetValue(StateKeyProperty, value);
}
