/*
 * Names the two camera choices: rear is zero and front is one.
 */
namespace MelteZo.Model
{
    public enum CameraOptions
    {
        Rear = 0,
        Front = 1
    }
}
