using MelteZo.Model.Core;

namespace MelteZo.Model;

/// <summary>
/// Separator row in agreement lists; it has no switch state of its own.
/// </summary>
public class AgreementSeparator : AbstractAgreement
{
    public bool? IsOn
    {
        // Always reads false, and assigned values are ignored.
        get => false;
        
        // ReSharper disable ValueParameterNotUsed
        set
        {
        }
        // ReSharper restore ValueParameterNotUsed
    }
}
