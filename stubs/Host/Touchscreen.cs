// Stands in for the phone's touch screen and keyboard: whoever plays the user finds what the
// foremost screen shows by its text, type or icon, taps it (a button is clicked, a check box
// ticked or unticked, any other view reaches the nearest tap listener, as a touch would), types
// into entries, flips switches, selects tabs, scrolls lists and drags the map; and the web page
// shown in a web view navigates, as its links and forms would make it.
using System.Reflection;
using Microsoft.Maui.Controls;

namespace Host;

public static class Touchscreen
{
    /// <summary>
    /// The views of an element, depth first, including the rows its lists show.
    /// </summary>
    public static IEnumerable<Element> Descendants(Element element)
    {
        yield return element;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var descendant in Descendants(child))
                yield return descendant;
        foreach (var row in Phone.Rows(element))
            foreach (var descendant in Descendants(row))
                yield return descendant;
    }

    public static Element Screen(this Phone phone) => (Element)phone.Foremost.OwnLayout;

    public static T Find<T>(this Phone phone, Func<T, bool>? match = null) where T : Element =>
        Shown(phone.Screen()).OfType<T>().First(e => match?.Invoke(e) ?? true);

    public static IEnumerable<T> FindAll<T>(this Phone phone) where T : Element =>
        Shown(phone.Screen()).OfType<T>();

    /// <summary>
    /// The visible element showing that text (a label, a span, a button).
    /// </summary>
    public static Element FindText(this Phone phone, string text) =>
        Shown(phone.Screen()).First(e => TextOf(e) == text);

    /// <summary>
    /// The visible image showing that file: an icon without text.
    /// </summary>
    public static Image FindIcon(this Phone phone, string file) =>
        phone.Find<Image>(image => image.Source is FileImageSource source && source.File == file);

    public static async Task Tap(this Phone phone, Element element)
    {
        await phone.Looper.Run(() =>
        {
            if (element is Button button)
            {
                button.SendClicked();
                return;
            }

            if (element is CheckBox checkBox)
            {
                checkBox.IsChecked = !checkBox.IsChecked;
                return;
            }

            // A span of a label listens for taps on its own; the label is what the touch lands on.
            for (var current = element; current != null; current = current.Parent)
            {
                var recognizers = current switch
                {
                    View view => view.GestureRecognizers,
                    GestureElement span => span.GestureRecognizers,
                    _ => null
                };
                if (recognizers?.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
                {
                    SendTapped.Invoke(tap, [current as View ?? current.Parent as View, null]);
                    return;
                }
            }

            throw new InvalidOperationException($"Nothing listens for taps on {element}.");
        });
        await phone.Settle();
    }

    public static async Task TapText(this Phone phone, string text) =>
        await phone.Tap(await phone.Looper.Run(() => Task.FromResult(phone.FindText(text))));

    public static async Task Type(this Phone phone, Entry entry, string text)
    {
        await phone.Looper.Run(() =>
        {
            ((Microsoft.Maui.IView)entry).IsFocused = true;
            entry.Text = text;
            ((Microsoft.Maui.IView)entry).IsFocused = false;
        });
        await phone.Settle();
    }

    /// <summary>
    /// Selects the tab at that position of the app's tabbed root page, as a tap on the tab bar.
    /// </summary>
    public static async Task SelectTab(this Phone phone, int index)
    {
        await phone.Looper.Run(() =>
        {
            var tabs = (TabbedPage)Application.Current!.Windows[0].Page!;
            tabs.CurrentPage = tabs.Children[index];
        });
        await phone.Settle();
    }

    /// <summary>
    /// Flips a switch, as a tap on it.
    /// </summary>
    public static async Task Toggle(this Phone phone, Switch toggle)
    {
        await phone.Looper.Run(() => toggle.IsToggled = !toggle.IsToggled);
        await phone.Settle();
    }

    /// <summary>
    /// Scrolls the list shown to its end: its rows appear one after the other down to its last,
    /// each made from the list's template as the platform list makes the rows it shows.
    /// </summary>
    public static async Task ScrollToEnd(this Phone phone)
    {
        await phone.Looper.Run(() =>
        {
            var list = phone.Find<ListView>();
            foreach (var item in list.ItemsSource.Cast<object>().ToList())
            {
                var row = (Cell)Phone.CreateRow(list.ItemTemplate, item, list);
                row.BindingContext = item;
                list.SendCellAppearing(row);
            }
        });
        await phone.Settle();
    }

    /// <summary>
    /// The page of the web view shown navigates to that address; the web view reports it to the
    /// app as a platform web view reports a link followed or a form sent.
    /// </summary>
    public static async Task NavigateWebView(this Phone phone, string url)
    {
        await phone.Looper.Run(() =>
        {
            IWebViewController webView = phone.Find<WebView>();
            webView.SendNavigating(new WebNavigatingEventArgs(Microsoft.Maui.WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url));
        });
        await phone.Settle();
    }

    /// <summary>
    /// Drags the map shown until its centre is there, keeping its zoom: the camera first reports
    /// the start of the drag, a few metres from where it rests, then where it ends.
    /// </summary>
    public static async Task DragMap(this Phone phone, Maui.GoogleMaps.Position center)
    {
        await phone.Looper.Run(() =>
        {
            var map = phone.Find<Maui.GoogleMaps.Map>();
            var region = map.VisibleRegion!;
            var start = new Maui.GoogleMaps.Position(region.Center.Latitude + 0.0001, region.Center.Longitude);
            map.MoveToRegion(Maui.GoogleMaps.MapSpan.FromCenterAndRadius(start, region.Radius));
            map.MoveToRegion(Maui.GoogleMaps.MapSpan.FromCenterAndRadius(center, region.Radius));
        });
        await phone.Settle();
    }

    public static string? TextOf(Element element) => element switch
    {
        Label label => label.FormattedText?.ToString() ?? label.Text,
        Span span => span.Text,
        Button button => button.Text,
        _ => null
    };

    /// <summary>
    /// The views of an element that are shown: not those inside a hidden view, nor the rows of a
    /// hidden list.
    /// </summary>
    private static IEnumerable<Element> Shown(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            yield break;
        yield return element;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var shown in Shown(child))
                yield return shown;
        foreach (var row in Phone.Rows(element))
            foreach (var shown in Shown(row))
                yield return shown;
    }

    private static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer)
        .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
        .First(m => m.Name == "SendTapped");
}
