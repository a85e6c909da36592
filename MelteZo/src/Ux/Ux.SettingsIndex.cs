/*
 * Looks up one of the settings page's element properties by a string identifier, so callers can
 * fetch an element by name at runtime.
 */
using VueSharp;
using MelteZo.Model;
using MelteZo.Model.Core;

namespace MelteZo.Ux;

public partial class SettingsIndex
{
#region EMBEDDED ELEMENTS
    /// <summary>
    /// Matching is exact and case-sensitive, so "email" or an unlisted name falls to the default
    /// arm and returns null.
    /// </summary>
    public Element? GetLocalizedElement(String elementIdentifier)
    {
        // Each arm reads the property when called, so the caller gets whatever element it holds at
        // that moment.
        return elementIdentifier switch
        {
            "PageTitle" => this.PageTitle,
            "Fullname" => this.Fullname,
            "Email" => this.Email,
            "SignoutUser" => this.SignoutUser,
            "NameInitials" => this.NameInitials,
            "BiometricTypeName" => this.BiometricTypeName,
            "ChangeEmail" => this.ChangeEmail,
            "ChangePassword" => this.ChangePassword,
            "NotificationSettingsLabel" => this.NotificationSettingsLabel,
            "DeleteProfile" => this.DeleteProfile,
            "Privacy" => this.Privacy,
            "Credits" => this.Credits,
            _ => null
        };
    }
#endregion
}
