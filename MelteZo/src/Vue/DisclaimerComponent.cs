/*
 * Shows a disclaimer over a given layout and exposes the user's choice as a Task<bool>. Present
 * creates a fresh completion source and starts an asynchronous setup that loads the local catalog
 * and app configuration, localizes the disclaimer and shows it with the configured message. The
 * callbacks wired in the constructor hide the disclaimer and complete the task: true when done,
 * false when closed. A checked "don't ask again" box also stores false under a preferences key.
 */
using System.Threading.Tasks;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Ux;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using NGettext;
using VueSharp;

namespace MelteZo.Vue;

public class DisclaimerComponent : MountableComponent
{
    private Disclaimer Disclaimer { get; set; }

    private TaskCompletionSource<bool> TaskCompletionSource { get; set; }

    private CatalogProvider CatalogProvider { get; }

    private AppConfigurationProvider AppConfigurationProvider { get; }

    private MelteZoStore Store { get; }

    private UtilizerProvider UtilizerProvider { get; }

    public DisclaimerComponent(CatalogProvider catalogProvider, AppConfigurationProvider appConfigurationProvider,
            MelteZoStore store, UtilizerProvider utilizerProvider)
    {
        CatalogProvider = catalogProvider;
        AppConfigurationProvider = appConfigurationProvider;
        Store = store;
        UtilizerProvider = utilizerProvider;
        Disclaimer = new Disclaimer();
        // Callbacks are bound once here, so every later Present reuses them and they complete
        // whichever completion source is current.
        Disclaimer.Configure(HandleDone, HandleClose);
    }

    public Task<bool> Present(AbsoluteLayout parent)
    {
        // A new source is made on each call, and the returned task completes only when a callback
        // runs, not when the disclaimer appears.
        TaskCompletionSource = new TaskCompletionSource<bool>();
        Initialize(parent);
        return TaskCompletionSource.Task;
    }

    private async void Initialize(AbsoluteLayout parent)
    {
        ICatalog catalog = await CatalogProvider.GetLocalCatalog();
        Model.AppConfiguration appConfiguration = await AppConfigurationProvider.GetAppConfiguration();
        Disclaimer.ApplyLocalization(catalog);
        Disclaimer.Initialize(parent, appConfiguration.DisclaimerMessage);
        Disclaimer.Show();
    }

    public VisualElement OwnLayout => null;

    public Task OnDestroyed()
    {
        return Task.CompletedTask;
    }

    public Task OnMounted(object state)
    {
        return Task.CompletedTask;
    }

    public Task OnMounting()
    {
        return Task.CompletedTask;
    }

    private void HandleDone(bool isDontAskAgainChecked)
    {
        if (isDontAskAgainChecked)
        {
            Preferences.Set("shouldShowDisclaimer", false);
        }

        Disclaimer.Hide();
        // TrySetResult returns false instead of throwing if the task was already completed, for
        // example by an earlier close.
        TaskCompletionSource?.TrySetResult(true);
    }

    private void HandleClose()
    {
        Disclaimer.Hide();
        TaskCompletionSource?.TrySetResult(false);
    }
}
