using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

/// <summary>
/// A Label showing HtmlText, a small subset of HTML, as FormattedText: &lt;b&gt; (or &lt;strong&gt;)
/// in HtmlFontBoldFamily, &lt;u&gt; underlined, &lt;br&gt; a line break, &lt;a href="…"&gt;
/// underlined and, once Configure gave a callback, tappable with its href. Other tags are dropped
/// and entities decoded; spans without markup keep the label's own font and colour.
/// </summary>
public class HtmlFormsLabel : Label
{
    private static readonly Regex TagRegex = new(@"<(/?)([a-zA-Z]+)([^>]*)>", RegexOptions.Compiled);
    private static readonly Regex HrefRegex = new(@"href\s*=\s*[""']([^""']*)[""']", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private Func<string, Task>? _actOnLinkTapped;

    public static readonly BindableProperty HtmlTextProperty = BindableProperty.Create(
        nameof(HtmlText), typeof(string), typeof(HtmlFormsLabel),
        propertyChanged: (bindable, _, _) => ((HtmlFormsLabel)bindable).UpdateFormattedText());

    public string? HtmlText
    {
        get => (string?)GetValue(HtmlTextProperty);
        set => SetValue(HtmlTextProperty, value);
    }

    public static readonly BindableProperty HtmlFontBoldFamilyProperty = BindableProperty.Create(
        nameof(HtmlFontBoldFamily), typeof(string), typeof(HtmlFormsLabel),
        propertyChanged: (bindable, _, _) => ((HtmlFormsLabel)bindable).UpdateFormattedText());

    /// <summary>
    /// Without it, bold text uses the label's font with FontAttributes.Bold.
    /// </summary>
    public string? HtmlFontBoldFamily
    {
        get => (string?)GetValue(HtmlFontBoldFamilyProperty);
        set => SetValue(HtmlFontBoldFamilyProperty, value);
    }

    /// <summary>
    /// actOnLinkTapped gets the href of the tapped link, e.g. "action:ActOnContactUs".
    /// </summary>
    public void Configure(Func<string, Task> actOnLinkTapped)
    {
        _actOnLinkTapped = actOnLinkTapped;

        UpdateFormattedText();
    }

    /// <summary>
    /// Until HtmlText is first set, the label keeps the text or spans its XAML gave it.
    /// </summary>
    private void UpdateFormattedText()
    {
        var html = HtmlText;
        if (html == null)
        {
            if (IsSet(HtmlTextProperty))
            {
                FormattedText = null;
            }

            return;
        }

        var formattedString = new FormattedString();
        var boldDepth = 0;
        var underlineDepth = 0;
        string? href = null;
        var position = 0;

        foreach (Match tag in TagRegex.Matches(html))
        {
            AddSpan(formattedString, html[position..tag.Index], boldDepth > 0, underlineDepth > 0, href);
            position = tag.Index + tag.Length;

            var step = tag.Groups[1].Value == "/" ? -1 : 1;
            switch (tag.Groups[2].Value.ToLowerInvariant())
            {
                case "b":
                case "strong":
                    boldDepth += step;
                    break;
                case "u":
                    underlineDepth += step;
                    break;
                case "br":
                    formattedString.Spans.Add(new Span { Text = "\n" });
                    break;
                case "a":
                    var hrefMatch = HrefRegex.Match(tag.Groups[3].Value);
                    href = step > 0 ? (hrefMatch.Success ? hrefMatch.Groups[1].Value : string.Empty) : null;
                    break;
            }
        }

        AddSpan(formattedString, html[position..], boldDepth > 0, underlineDepth > 0, href);

        FormattedText = formattedString;
    }

    private void AddSpan(FormattedString formattedString, string text, bool isBold, bool isUnderlined, string? href)
    {
        if (text.Length == 0)
        {
            return;
        }

        var span = new Span { Text = WebUtility.HtmlDecode(text) };

        if (isBold)
        {
            if (HtmlFontBoldFamily != null)
            {
                span.FontFamily = HtmlFontBoldFamily;
            }
            else
            {
                span.FontAttributes = FontAttributes.Bold;
            }
        }

        if (isUnderlined || href != null)
        {
            span.TextDecorations = TextDecorations.Underline;
        }

        if (href != null && _actOnLinkTapped != null)
        {
            var actOnLinkTapped = _actOnLinkTapped;
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (_, _) => await actOnLinkTapped(href);
            span.GestureRecognizers.Add(tap);
        }

        formattedString.Spans.Add(span);
    }
}
