// Stands in for Maui.Skeleton.Animations.AnimationTypes: the animation kinds the app's XAML
// names (Fade, Beat, Sea).
namespace Maui.Skeleton.Animations;

public enum AnimationTypes
{
    None,
    Beat,
    Fade,
    Sea,
}
