/*
 * Shows a localized informational popup over a layout and returns a task that completes once the
 * user dismisses it. Present starts an asynchronous setup that loads the local catalog, builds the
 * title, message and uppercased Ok label, sets up the popup with an info icon and shows it. Both
 * dismissal callbacks hide the popup and complete the task with true, so the result only signals
 * that the popup was dismissed.
 */
using System.Threading.Tasks;
using MelteZo.Provider;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using Microsoft.Maui.Controls;
using NGettext;
using VueSharp;

namespace MelteZo.Vue;

public class InfoComponent : MountableComponent
{
    public InfoComponent(CatalogProvider catalogProvider)
    {
        CatalogProvider = catalogProvider;
        InfoPopup = new Popup();
        InfoPopup.Configure(null, HandleDoneButtonClicked, HandleClosePopupClicked, null);
    }

    public Task<bool> Present(AbsoluteLayout parent)
    {
        // This is replaced on each call, and the returned task stays pending until the popup is
        // dismissed, because Initialize runs without being awaited.
        TaskCompletionSource = new TaskCompletionSource<bool>();
        Initialize(parent);
        return TaskCompletionSource.Task;
    }

    private async void Initialize(AbsoluteLayout parent)
    {
        ICatalog catalog = await CatalogProvider.GetLocalCatalog();
        string title = catalog.GetString("MelteZo");
        string text = catalog.GetString("In fase di convalida delle transazioni recenti, potrebbe verificarsi una visualizzazione doppia delle stesse. Ti informiamo che non si tratta di un errore, ma di una temporanea attività di allineamento sui nostri sistemi. In caso di dubbi o prolungata visualizzazione doppia delle transazioni, scrivici a clienti.cartecarburante-it@veltalix.com");
        string doneButtonText = catalog.GetString("Ok").ToUpper();
        InfoPopup.Initialize(parent, title, text, false, false, null, true, "info.png", 80, false, null, true, doneButtonText, false);
        InfoPopup.Show();
    }

    private Popup InfoPopup { get; set; }

    private TaskCompletionSource<bool> TaskCompletionSource { get; set; }

    private CatalogProvider CatalogProvider { get; }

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

    private void HandleDoneButtonClicked()
    {
        InfoPopup.Hide();
        TaskCompletionSource?.TrySetResult(true);
    }

    private void HandleClosePopupClicked()
    {
        InfoPopup.Hide();
        // Closing also reports true, unlike the expired-code popup, so callers cannot tell the two
        // ways of dismissing apart.
        TaskCompletionSource?.TrySetResult(true);
    }
}
