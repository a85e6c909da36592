using Host;
using Microsoft.Maui.Controls;
using Xunit;

namespace MelteZo.Tests.App;

/// <summary>
/// Plays the user on the phone's foremost screen through its touch screen (stubs/Host).
/// </summary>
public static class Ui
{
    public static IEnumerable<Element> Descendants(Element element) => Touchscreen.Descendants(element);

    public static string? TextOf(Element element) => Touchscreen.TextOf(element);

    /// <summary>
    /// Reads what the app shows, on the main thread.
    /// </summary>
    public static Task<T> Read<T>(this Phone phone, Func<T> read) => phone.Looper.Run(() => Task.FromResult(read()));

    /// <summary>
    /// Signs in from the screen shown through its "ACCEDI", with the password alone when the app
    /// remembers the customer.
    /// </summary>
    public static async Task SignIn(this Phone phone, string email, string password)
    {
        await phone.TapText("ACCEDI");
        var entries = await phone.Read(() => phone.FindAll<Entry>().ToList());
        if (entries.Count > 1)
            await phone.Type(entries[0], email);
        await phone.Type(entries[^1], password);
        await phone.Tap(await phone.Read(() => phone.Find<Button>(b => b.Text == "ACCEDI" && b.IsEnabled)));
    }

    /// <summary>
    /// The screen once it shows the text (loads and card swipes finish after a delay).
    /// </summary>
    public static async Task<string> WaitFor(this Phone phone, string text)
    {
        var screen = await phone.DescribeScreen();
        for (var end = DateTime.Now.AddSeconds(15); !screen.Contains(text) && DateTime.Now < end; screen = await phone.DescribeScreen())
            await Task.Delay(100);
        Assert.True(screen.Contains(text), screen);
        return screen;
    }
}
