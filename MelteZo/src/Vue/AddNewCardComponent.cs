/*
 * Shows a page for entering a fuel card number and turns its outcome into an AddNewCardResult,
 * which the caller of Present awaits. The page is created lazily and configured once, with
 * HandleBack and HandleSubmit as its callbacks. Prepare and Release bracket the push and the pop,
 * and Release drops the page so that the next use builds a new one. A submit reads the current
 * customer from the store and saves the card. On success it notifies the trigger handler, commits
 * a store mutation and completes the task with true. Otherwise it shows a snackbar and leaves the
 * task pending, so the user can try again.
 */
using Autofac;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Push.Model;
using MelteZo.Push.Service;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Ux;
using NGettext;
using VueSharp;

namespace MelteZo.Vue;

public class AddNewCardComponent : PushableComponent<AddNewCardResult>, LocalizableElement
{
    private CatalogProvider CatalogProvider { get; }
    private FuelCardProvider FuelCardProvider { get; }
    private Messenger Messenger { get; }
    private MelteZoStore MelteZoStore { get; }
    private KeyboardListener KeyboardListener { get; }
    private SafeAreaInsetsInfo SafeAreaInsetsInfo { get; }
    private StatusBarInfo StatusBarInfo { get; }
    private ITriggerHandler TriggerHandler {get;}
    private AddNewCard? AddNewCardPage { get; set; }
    /// <summary>
    /// Guards Configure so the callbacks are wired only once per page instance; DisposeLayout
    /// resets it together with the page.
    /// </summary>
    private bool WasLayoutConfigured { get; set; }
    /// <summary>
    /// Set while a save is in progress, so a second submit returns at once instead of sending a
    /// duplicate request.
    /// </summary>
    private bool IsActing { get; set; }
    /// <summary>
    /// Replaced on each Present and completed by HandleBack with false or by a successful save with
    /// true; since TrySetResult is used, a second completion on the same source is ignored.
    /// </summary>
    private TaskCompletionSource<AddNewCardResult>? CompletionSource { get; set; }

    public AddNewCardComponent(
        CatalogProvider catalogProvider,
        FuelCardProvider fuelCardProvider,
        Messenger messenger,
        MelteZoStore melteZoStore,
        KeyboardListener keyboard,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        StatusBarInfo statusBarInfo,
        ITriggerHandler triggerHandler)
    {
        CatalogProvider = catalogProvider;
        FuelCardProvider = fuelCardProvider;
        Messenger = messenger;
        MelteZoStore = melteZoStore;
        KeyboardListener = keyboard;
        SafeAreaInsetsInfo = safeAreaInsetsInfo;
        StatusBarInfo = statusBarInfo;
        TriggerHandler = triggerHandler;
    }

    /// <summary>
    /// The null-forgiving operator relies on the page having been created already, by Prepare,
    /// Present or ApplyLocalization.
    /// </summary>
    public Microsoft.Maui.Controls.VisualElement OwnLayout => AddNewCardPage!;

    public Task<AddNewCardResult> Present(object? state)
    {
        // A new source for each presentation, so a result from an earlier presentation cannot
        // complete this one.
        CompletionSource = new TaskCompletionSource<AddNewCardResult>();
        // PresentInternal is started without being awaited, so the task is returned while the page
        // may still be initializing.
        PresentInternal();
        return CompletionSource.Task;
    }

    public async Task Prepare()
    {
        await EnsureConfiguredLayout();
        AddNewCardPage?.OnPushed();
    }

    public async Task Release()
    {
        await EnsureConfiguredLayout();
        AddNewCardPage?.OnPopped();
        // Clearing both the page and the configured flag makes the next Prepare or Present build
        // and configure a fresh page.
        DisposeLayout();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        // Only creates the page without configuring it, so localization can be applied before the
        // component is pushed.
        EnsureLayout();
        AddNewCardPage?.ApplyLocalization(catalog);
    }

    private void EnsureLayout()
    {
        this.AddNewCardPage ??= new AddNewCard();
    }

    private Task EnsureConfiguredLayout()
    {
        if (!WasLayoutConfigured) {
            WasLayoutConfigured = true;
            EnsureLayout();
            AddNewCardPage?.Configure(
                Messenger,
                KeyboardListener,
                StatusBarInfo,
                SafeAreaInsetsInfo,
                HandleBack,
                HandleSubmit);
        }

        return Task.CompletedTask;
    }

    private void DisposeLayout()
    {
        AddNewCardPage = null;
        WasLayoutConfigured = false;
    }

    private async Task PresentInternal()
    {
        await EnsureConfiguredLayout();
        AddNewCardPage?.Initialize();
    }

    private async Task TryAndSaveCard(string customerId, string cardNumber)
    {
        if (IsActing)
        {
            return;
        }
        IsActing = true;
        var catalog = await CatalogProvider.GetLocalCatalog();
        var callResult = await FuelCardProvider.SaveFuelCard(customerId, cardNumber);
        // Success is the only branch that turns the snackbar off; every failure branch sets a text
        // for it.
        bool mustShowSnackbar = true;
        string? snackbarText = null;
        if (callResult == CallResult.Ok)
        {
            TriggerHandler.HandleTrigger(new CardRegistration(DateTime.Now));
            MelteZoStore.Commit("SetFuelCards", null);
            if (CompletionSource != null)
            {
                // This is the only place the task completes with true; every failure leaves it
                // pending and the page stays up.
                CompletionSource.TrySetResult(new AddNewCardResult(true));
            }
            mustShowSnackbar = false;
        }
        else if (callResult == CallResult.NoConnection)
        {
            snackbarText = catalog.GetString("Connessione internet assente");
        }
        else if (callResult == CallResult.ServerNotReachable)
        {
            snackbarText = catalog.GetString("Il server non è raggiungibile");
        }
        else if (callResult == CallResult.CardNotFound)
        {
            snackbarText = catalog.GetString("Carta non trovata");
        }
        else if (callResult == CallResult.GenericError || callResult == CallResult.ServerOverloaded)
        {
            snackbarText = catalog.GetString("Errore del server, attendi qualche secondo");
        }
        else
        {
            snackbarText = catalog.GetString("Si è verificato un errore, attendi qualche secondo");
        }
        if (mustShowSnackbar)
        {
            // snackbarText is never null here, because every branch that leaves mustShowSnackbar
            // true assigns it.
            Messenger.PresentSnackbar(snackbarText);
        }
        IsActing = false;
    }

    private void HandleBack()
    {
        // Back completes the task with false; if a save already completed it, this call has no
        // effect.
        CompletionSource?.TrySetResult(new AddNewCardResult(false));
    }

    private async Task HandleSubmit(string cardNumber)
    {
        // If the state, profile or utilizer is missing, if the utilizer is not a Customer, or if
        // its Id is null, the submit is silently dropped.
        var utilizer = MelteZoStore.State?.ProfileState?.CurrentUtilizer;
        if (utilizer is Customer customer && customer.Id != null)
        {
            await TryAndSaveCard(customer.Id, cardNumber);
        }
    }
}
