namespace MelteZo.Ux;

public partial class SignupTermsAndConditions : WizardStep, MelteZo.Model.Core.LocalizableElement
{
}
