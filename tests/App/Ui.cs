using Host;
using Microsoft.Maui.Controls;

namespace MelteZo.Tests.App;

/// <summary>
/// Plays the user on the phone's foremost screen through its touch screen (stubs/Host).
/// </summary>
public static class Ui
{
    public static IEnumerable<Element> Descendants(Element element) => Touchscreen.Descendants(element);

    public static string? TextOf(Element element) => Touchscreen.TextOf(element);
}
