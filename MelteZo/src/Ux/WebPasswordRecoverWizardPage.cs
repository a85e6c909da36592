/*
 * Builds a two-step password recovery wizard, a web recovery step and then a success step, hands
 * the caller's page address and callbacks to those steps, and resets the web step when the wizard
 * is initialized.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
namespace MelteZo.Ux;

public class WebPasswordRecoverWizardPage : WizardPage
{
    public WebPasswordRecoverWizardPage()
    {
        // The web recovery step is listed before the success step.
        var steps = new WizardStep[]
        {
            new WebPasswordRecover(),
            new PasswordRecoverSuccess(),
        };

        Steps = steps;
    }

    /// <summary>
    /// Only the web step gets the page address and navigation callback; both steps share the
    /// submit-or-back callback.
    /// </summary>
    public void Configure(string recoverPage, Action<string> actOnNavigating, Action<AbsoluteLayout, bool> actOnSubmitOrBack)
    {
        if (Steps is null)
        {
            return;
        }

        (Steps.First(s => s is WebPasswordRecover) as WebPasswordRecover)?.Configure(recoverPage, actOnNavigating, actOnSubmitOrBack);

        (Steps.First(s => s is PasswordRecoverSuccess) as PasswordRecoverSuccess)?.Configure(actOnSubmitOrBack);
    }

    public override void Initialize(Type firstStepType)
    {
        // The base wizard is set up before the first step is reset.
        base.Initialize(firstStepType);

        // Only the web recovery step is reset here; the success step keeps its state.
        if (Steps is null)
        {
            return;
        }

        (Steps.First(s => s is WebPasswordRecover) as WebPasswordRecover)?.Initialize();
    }
}
