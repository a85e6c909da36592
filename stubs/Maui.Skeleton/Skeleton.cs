// Stands in for Maui.Skeleton.Skeleton: the attached properties that mark a view as a loading
// placeholder (IsBusy), its placeholder colour and its animation. They are stored and change
// nothing on the view; the app shows and hides its placeholders itself.
using Maui.Skeleton.Animations;

namespace Maui.Skeleton;

public static class Skeleton
{
    public static readonly BindableProperty IsBusyProperty =
        BindableProperty.CreateAttached("IsBusy", typeof(bool), typeof(Skeleton), false);

    public static readonly BindableProperty BackgroundColorProperty =
        BindableProperty.CreateAttached("BackgroundColor", typeof(Color), typeof(Skeleton), null);

    public static readonly BindableProperty AnimationProperty =
        BindableProperty.CreateAttached("Animation", typeof(BaseAnimation), typeof(Skeleton), null);

    public static bool GetIsBusy(BindableObject view) => (bool)view.GetValue(IsBusyProperty);

    public static void SetIsBusy(BindableObject view, bool value) => view.SetValue(IsBusyProperty, value);

    public static Color GetBackgroundColor(BindableObject view) => (Color)view.GetValue(BackgroundColorProperty);

    public static void SetBackgroundColor(BindableObject view, Color value) => view.SetValue(BackgroundColorProperty, value);

    public static BaseAnimation GetAnimation(BindableObject view) => (BaseAnimation)view.GetValue(AnimationProperty);

    public static void SetAnimation(BindableObject view, BaseAnimation value) => view.SetValue(AnimationProperty, value);
}
