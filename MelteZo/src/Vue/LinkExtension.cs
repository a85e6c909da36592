using System.Reflection;

namespace MelteZo.Vue;

/// <summary>
/// Acts on a link tapped in a page's text on behalf of its component: "action:Name" runs the
/// component's parameterless method Name, an http or https address opens in the browser.
/// </summary>
public static class LinkExtension
{
    private const string ActionScheme = "action:";

    /// <summary>
    /// Any other link, or an action the component has no method for, is ignored. A method that
    /// returns a Task is awaited.
    /// </summary>
    public static async Task ActOnLink(object component, string link)
    {
        if (link.StartsWith(ActionScheme, StringComparison.OrdinalIgnoreCase))
        {
            var methodName = link.Substring(ActionScheme.Length);
            var method = component.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                Type.EmptyTypes);

            if (method?.Invoke(component, null) is Task task)
            {
                await task;
            }
        }
        else if (Uri.TryCreate(link, UriKind.Absolute, out var uri) &&
                 (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
    }
}
