// Stands in for Maui.Skeleton's built-in animations: the animation of one AnimationTypes kind,
// as DefaultAnimationExtension gives it.
namespace Maui.Skeleton.Animations;

sealed class NamedAnimation(AnimationTypes type) : BaseAnimation
{
    public AnimationTypes Type { get; } = type;
}
