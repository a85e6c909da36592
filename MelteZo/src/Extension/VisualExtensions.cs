/*
 * Raises child above the layout's other children by setting its ZIndex one past the highest ZIndex
 * among them.
 */
namespace MelteZo.Extension
{
    public static class VisualExtensions
    {
        public static void RaiseChild(this Microsoft.Maui.Controls.Layout parent, Microsoft.Maui.Controls.View child)
        {
            // Max throws InvalidOperationException when parent has no children.
            int maxZIndex = parent.Children.Max(x => x.ZIndex);
            child.ZIndex = maxZIndex + 1;
        }
    }
}
