/*
 * Lists panel visual states: Default is zero, followed by Collapsed, Normal and Expanded.
 */
namespace MelteZo.Ux
{
    public enum NearbyPagePanelVisualState
    {
        Default = 0,
        Collapsed = 1,
        Normal = 2,
        Expanded = 3,
    }
}
