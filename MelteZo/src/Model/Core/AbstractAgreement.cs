/*
 * Declares an interface with a nullable on/off flag that can be true, false or null.
 */
namespace MelteZo.Model.Core
{
    public interface AbstractAgreement
    {
        bool? IsOn { get; set; }
    }
}
