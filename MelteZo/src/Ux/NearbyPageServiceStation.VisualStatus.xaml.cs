/*
 * Adds to the partial StackLayout class a private enum of four named visual states.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using Flurl.Http;
using NGettext;
using System.Net.Http.Json;
using VueSharp;
using WebView = Microsoft.Maui.Controls.WebView;

namespace MelteZo.Ux;

public partial class NearbyPageServiceStation : StackLayout, LocalizableElement
{
    /// <summary>
    /// Being private and nested, only the parts of this partial class can use it.
    /// </summary>
    private enum VisualStatus
    {
        Showing,
        Shown,
        Hiding,
        Hidden
    }
}
