// Stands in for Maui.Skeleton.DefaultAnimationExtension: the {skeleton:DefaultAnimation Fade}
// markup (also written as an element, <skeleton:DefaultAnimation Source="Sea"/>) that gives the
// animation of the named kind.
using Maui.Skeleton.Animations;

namespace Maui.Skeleton;

[ContentProperty(nameof(Source))]
public sealed class DefaultAnimationExtension : IMarkupExtension<BaseAnimation>
{
    public AnimationTypes Source { get; set; }

    public BaseAnimation ProvideValue(IServiceProvider serviceProvider) => new NamedAnimation(Source);

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
