/*
 * Names the two sides of a flip: front is zero and back is one.
 */
namespace MelteZo.Ux
{
    public enum FlipState
    {
        Front = 0,
        Back = 1
    }
}
