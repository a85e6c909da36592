// Stands in for Maui.Skeleton.Animations.BaseAnimation: the type of Skeleton.Animation.
namespace Maui.Skeleton.Animations;

public abstract class BaseAnimation
{
}
