/*
 * Content page base whose subclasses must handle being pushed and popped.
 */
namespace MelteZo.Ux;

public abstract class PushablePage : ContentPage
{
    public abstract void OnPushed();
    public abstract void OnPopped();
}
