using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Ux;
using NGettext;
using VueSharp;

namespace MelteZo.Vue;

/// <summary>
/// Sign-up screen: the terms to accept, then the web sign-up page of the web pages' host. Reaching
/// that page's completion address shows the success step, whose "ACCEDI" ends the Present task
/// with a sign-up; going back ends it without.
/// </summary>
public class WebSignupComponent : PushableComponent<SignupResult>, LocalizableElement
{
    private const string SignupPath = "signup";
    private const string CompletedPath = "/completed";

    private CatalogProvider CatalogProvider { get; }
    private AgreementProvider AgreementProvider { get; }
    private AppConfigurationProvider ConfigurationProvider { get; }
    private Messenger Messenger { get; }
    private WebSignupWizardPage? WebSignupWizardPage { get; set; }
    private string? CompletedPage { get; set; }
    private bool IsConfirmingEmail { get; set; }
    private TaskCompletionSource<SignupResult>? CompletionSource { get; set; }

    public WebSignupComponent(
        CatalogProvider catalogProvider,
        AgreementProvider agreementProvider,
        AppConfigurationProvider configurationProvider,
        Messenger messenger)
    {
        CatalogProvider = catalogProvider;
        AgreementProvider = agreementProvider;
        ConfigurationProvider = configurationProvider;
        Messenger = messenger;
    }

    public VisualElement OwnLayout => WebSignupWizardPage!;

    /// <summary>
    /// A new completion source is created on every call, so only the latest caller's task receives
    /// the result; PresentInternal is not awaited. An EmailConfirmContext state opens the web page
    /// for that email.
    /// </summary>
    public Task<SignupResult> Present(object? state)
    {
        CompletionSource = new TaskCompletionSource<SignupResult>();
        PresentInternal(state);
        return CompletionSource.Task;
    }

    public Task Prepare()
    {
        EnsureLayout();
        WebSignupWizardPage?.OnPushed();

        return Task.CompletedTask;
    }

    public Task Release()
    {
        WebSignupWizardPage?.OnPopped();
        WebSignupWizardPage = null;

        return Task.CompletedTask;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        EnsureLayout();
        WebSignupWizardPage?.ApplyLocalization(catalog);
    }

    private void EnsureLayout()
    {
        WebSignupWizardPage ??= new WebSignupWizardPage();
    }

    /// <summary>
    /// The page is configured on every presentation, because its address depends on the state.
    /// </summary>
    private async Task PresentInternal(object? state)
    {
        EnsureLayout();

        var appConfiguration = await ConfigurationProvider.GetAppConfiguration();
        var signupPage = $"{appConfiguration.WebPagesBaseUri}{SignupPath}";
        CompletedPage = $"{signupPage}{CompletedPath}";
        IsConfirmingEmail = state is EmailConfirmContext;

        if (state is EmailConfirmContext emailConfirmContext)
        {
            // The web step appends "?" and the agreement answers to the address; with no
            // agreements the address ends in "&?", an empty pair the page ignores.
            WebSignupWizardPage?.Configure(
                $"{signupPage}?email={Uri.EscapeDataString(emailConfirmContext.CustomerEmail)}&",
                HandleNavigating,
                HandleSubmitOrBack);
            WebSignupWizardPage?.Update(Enumerable.Empty<Agreement>());
            WebSignupWizardPage?.Initialize(typeof(WebSignup));

            return;
        }

        WebSignupWizardPage?.Configure(signupPage, HandleNavigating, HandleSubmitOrBack);
        WebSignupWizardPage?.Initialize(typeof(SignupTermsAndConditions));

        await LoadAgreements();
    }

    /// <summary>
    /// Without the agreements the terms step has nothing to accept and cannot continue; the
    /// failure is shown in a snackbar.
    /// </summary>
    private async Task LoadAgreements()
    {
        var catalog = await CatalogProvider.GetLocalCatalog();
        var (callResult, agreements) = await AgreementProvider.GetAgreements();

        string? snackbarText = null;

        switch (callResult)
        {
            case CallResult.Ok when agreements != null:
                WebSignupWizardPage?.Update(agreements);

                return;
            case CallResult.NoConnection:
                snackbarText = catalog.GetString("Connessione internet assente");

                break;
            case CallResult.ServerUnreachable:
                snackbarText = catalog.GetString("Il server non è raggiungibile");

                break;
            case CallResult.ServerError:
                snackbarText = catalog.GetString("Errore del server, attendi qualche secondo");

                break;
            default:
                snackbarText = catalog.GetString("Si è verificato un errore, attendi qualche secondo");

                break;
        }

        Messenger.PresentSnackbar(snackbarText);
    }

    /// <summary>
    /// The web page reports every address it loads; its completion address means the account was
    /// created.
    /// </summary>
    private void HandleNavigating(string url)
    {
        if (CompletedPage != null && url.StartsWith(CompletedPage, StringComparison.OrdinalIgnoreCase))
        {
            WebSignupWizardPage?.PresentStep<SignupSuccess>();
        }
    }

    /// <summary>
    /// Accepting the terms opens the web page; "ACCEDI" on the success step ends with the sign-up;
    /// back on any step ends without.
    /// </summary>
    private void HandleSubmitOrBack(AbsoluteLayout sender, bool mustSubmit)
    {
        switch (sender)
        {
            case SignupTermsAndConditions when mustSubmit:
                WebSignupWizardPage?.PresentStep<WebSignup>();

                break;
            case SignupSuccess when mustSubmit:
                CompletionSource?.TrySetResult(new SignupResult(true, IsConfirmingEmail));

                break;
            default:
                CompletionSource?.TrySetResult(new SignupResult(false, false));

                break;
        }
    }
}
