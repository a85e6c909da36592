/*
 * Base for wizard pages that subclasses notify when shown or hidden.
 */
namespace MelteZo.Ux;

public abstract class WizardStep : AbsoluteLayout
{
    public abstract void OnAppearing();

    public abstract void OnDisappearing();
}
