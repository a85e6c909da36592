/*
 * Names two rotation directions: horizontal is zero and vertical is one.
 */
namespace MelteZo.Ux
{
    public enum RotationDirection
    {
        Horizontal = 0,
        Vertical = 1
    }
}
