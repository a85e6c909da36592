using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Ux;
using MelteZo.Xform;
using NGettext;
using VueSharp;

namespace MelteZo.Vue;

/// <summary>
/// Sign-in screen: the full form (email and password), or the simplified one (password only) for
/// the customer remembered on the device. Its Present task ends with the sign-in, with the request
/// to sign up or to recover the password, or with nothing when the user closes it.
/// </summary>
public class SigninComponent : PushableComponent<SigninResult>, LocalizableElement
{
    private CatalogProvider CatalogProvider { get; }
    private CustomerCredentialsProvider CustomerCredentialsProvider { get; }
    private UtilizerProvider UtilizerProvider { get; }
    private AppConfigurationProvider ConfigurationProvider { get; }
    private BiometricAgent BiometricAgent { get; }
    private MelteZoStore MelteZoStore { get; }
    private Messenger Messenger { get; }
    private KeyboardListener KeyboardListener { get; }
    private SafeAreaInsetsInfo SafeAreaInsetsInfo { get; }
    private StatusBarInfo StatusBarInfo { get; }
    private SigninWizardPage? SigninWizardPage { get; set; }
    private bool WasLayoutConfigured { get; set; }
    private bool IsActing { get; set; }
    /// <summary>
    /// The sign-in that ends the screen once the customer has answered the biometric question.
    /// </summary>
    private SigninResult PendingResult { get; set; }
    private TaskCompletionSource<SigninResult>? CompletionSource { get; set; }

    public SigninComponent(
        CatalogProvider catalogProvider,
        CustomerCredentialsProvider customerCredentialsProvider,
        UtilizerProvider utilizerProvider,
        AppConfigurationProvider configurationProvider,
        BiometricAgent biometricAgent,
        MelteZoStore melteZoStore,
        Messenger messenger,
        KeyboardListener keyboardListener,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        StatusBarInfo statusBarInfo)
    {
        CatalogProvider = catalogProvider;
        CustomerCredentialsProvider = customerCredentialsProvider;
        UtilizerProvider = utilizerProvider;
        ConfigurationProvider = configurationProvider;
        BiometricAgent = biometricAgent;
        MelteZoStore = melteZoStore;
        Messenger = messenger;
        KeyboardListener = keyboardListener;
        SafeAreaInsetsInfo = safeAreaInsetsInfo;
        StatusBarInfo = statusBarInfo;
    }

    public VisualElement OwnLayout => SigninWizardPage!;

    /// <summary>
    /// A new completion source is created on every call, so only the latest caller's task receives
    /// the result; PresentInternal is not awaited.
    /// </summary>
    public Task<SigninResult> Present(object? state)
    {
        CompletionSource = new TaskCompletionSource<SigninResult>();
        PresentInternal();
        return CompletionSource.Task;
    }

    public async Task Prepare()
    {
        await EnsureConfiguredLayout();
        SigninWizardPage?.OnPushed();
    }

    public Task Release()
    {
        SigninWizardPage?.OnPopped();
        DisposeLayout();

        return Task.CompletedTask;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        EnsureLayout();
        SigninWizardPage?.ApplyLocalization(catalog);
    }

    private void EnsureLayout()
    {
        SigninWizardPage ??= new SigninWizardPage();
    }

    /// <summary>
    /// Configuration runs once per page instance, with the password rule of the remote
    /// configuration.
    /// </summary>
    private async Task EnsureConfiguredLayout()
    {
        if (!WasLayoutConfigured)
        {
            WasLayoutConfigured = true;
            EnsureLayout();

            var appConfiguration = await ConfigurationProvider.GetAppConfiguration();

            SigninWizardPage?.Configure(
                HandleLogin,
                HandleCancel,
                HandleForgotten,
                HandleBiometryChoice,
                HandleSignout,
                HandleReenactBiometricLogin,
                HandleSignup,
                StatusBarInfo,
                SafeAreaInsetsInfo,
                KeyboardListener,
                Messenger,
                appConfiguration.PasswordRegEx);
        }
    }

    /// <summary>
    /// After Release the page is dropped, and the next push builds and configures a fresh one.
    /// </summary>
    private void DisposeLayout()
    {
        SigninWizardPage = null;
        WasLayoutConfigured = false;
    }

    /// <summary>
    /// A customer kept as the current utilizer gets the simplified form, with the biometric icon
    /// when it chose biometric sign-in; anyone else gets the full form.
    /// </summary>
    private async Task PresentInternal()
    {
        await EnsureConfiguredLayout();

        var appConfiguration = await ConfigurationProvider.GetAppConfiguration();
        var authenticationType = await BiometricAgent.GetSupportedAuthenticationType();
        var customer = MelteZoStore.State?.ProfileState?.CurrentUtilizer as Customer?;

        var canReenactBiometricLogin = customer?.ShouldUseBiometricLogin == true &&
                                       authenticationType != BiometricAuthenticationType.None;
        var firstStepType = customer != null ? typeof(SigninSimplified) : typeof(SigninFull);

        SigninWizardPage?.Initialize(firstStepType, authenticationType, customer.ToDisplayCustomer(),
            canReenactBiometricLogin, appConfiguration.PasswordRegEx);
    }

    /// <summary>
    /// IsActing ignores repeated taps while a sign-in is running. A signed-in customer is bound to
    /// the store and the device before the screen ends or asks about biometric sign-in; a failure
    /// shows its message and leaves the form open.
    /// </summary>
    private async Task HandleLogin(AbsoluteLayout sender, CandidateCustomer? candidateCustomer, bool didCheckRememberMe)
    {
        if (IsActing || candidateCustomer == null)
        {
            return;
        }

        IsActing = true;

        var catalog = await CatalogProvider.GetLocalCatalog();
        var (callResult, customer, customerCredentials) =
            await CustomerCredentialsProvider.GetAuthenticatedUser(candidateCustomer.Email, candidateCustomer.Password);

        bool mustShowSnackbar = true;
        string? snackbarText = null;

        switch (callResult)
        {
            case CallResult.Ok when customer != null && customerCredentials != null:
                mustShowSnackbar = false;

                var boundCustomer = await customer.Value.BindCustomer(customerCredentials.Value, didCheckRememberMe,
                    MelteZoStore, UtilizerProvider);

                PendingResult = new SigninResult(true, didCheckRememberMe, false, false, false, boundCustomer.Email);
                await CompleteSignin(boundCustomer);

                break;
            case CallResult.Forbidden:
                // The account exists but its email is not confirmed yet: the caller shows the
                // confirmation.
                mustShowSnackbar = false;

                CompletionSource?.TrySetResult(new SigninResult(false, didCheckRememberMe, false, false, true,
                    candidateCustomer.Email));

                break;
            case CallResult.NoConnection:
                snackbarText = catalog.GetString("Connessione internet assente");

                break;
            case CallResult.ServerUnreachable:
                snackbarText = catalog.GetString("Il server non è raggiungibile");

                break;
            case CallResult.Unauthorized:
                snackbarText = catalog.GetString("Controlla i dati inseriti e riprova");

                break;
            case CallResult.NotFound:
                snackbarText = catalog.GetString("Utente non trovato");

                break;
            case CallResult.ServerError:
                snackbarText = catalog.GetString("Errore del server, attendi qualche secondo");

                break;
            default:
                snackbarText = catalog.GetString("Si è verificato un errore, attendi qualche secondo");

                break;
        }

        if (mustShowSnackbar)
        {
            Messenger.PresentSnackbar(snackbarText);
        }

        IsActing = false;
    }

    /// <summary>
    /// A customer who has not chosen about biometric sign-in, and has not asked never to be asked,
    /// is asked first when the device has a sensor; otherwise the screen ends with the sign-in.
    /// </summary>
    private async Task CompleteSignin(Customer customer)
    {
        if (customer.ShouldUseBiometricLogin == null &&
            customer.DeniesUseOfBiometricLogin != true &&
            await BiometricAgent.IsBiometricSensorAvailable())
        {
            var authenticationType = await BiometricAgent.GetSupportedAuthenticationType();

            SigninWizardPage?.Initialize(customer.ToDisplayCustomer(), authenticationType);
            SigninWizardPage?.PresentStep<SigninAskBiometric>();

            return;
        }

        CompletionSource?.TrySetResult(PendingResult);
    }

    /// <summary>
    /// The choice is stored for the signed-in customer (enabling it asks for the biometric check);
    /// the sign-in stands whatever the outcome.
    /// </summary>
    private async void HandleBiometryChoice(bool shouldUseBiometricLogin, bool neverAskAgain)
    {
        await BiometricAgent.SecurelyStoreBiometryChoice(shouldUseBiometricLogin, neverAskAgain);

        CompletionSource?.TrySetResult(PendingResult);
    }

    /// <summary>
    /// The biometric check stands for the password of the remembered customer, whose credentials
    /// are kept in the store; when it fails, or no credentials are kept, the form comes back.
    /// </summary>
    private async void HandleReenactBiometricLogin(AbsoluteLayout sender)
    {
        if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is not Customer customer)
        {
            return;
        }

        SigninWizardPage?.PresentStep<SigninBiometric>();

        var biometryResult = await BiometricAgent.PerformAuthentication(customer.Email);

        if (biometryResult.Authenticated && MelteZoStore.State?.ProfileState?.CurrentCustomerCredentials != null)
        {
            CompletionSource?.TrySetResult(new SigninResult(true, false, false, false, false, customer.Email));
        }
        else
        {
            SigninWizardPage?.PresentStep<SigninSimplified>();
        }
    }

    /// <summary>
    /// "Cambia utente" on the simplified form: the full form, emptied, takes its place.
    /// </summary>
    private void HandleSignout(AbsoluteLayout sender)
    {
        SigninWizardPage?.Update();
        SigninWizardPage?.PresentStep<SigninFull>();
    }

    private void HandleCancel(AbsoluteLayout sender)
    {
        CompletionSource?.TrySetResult(new SigninResult(false, false, false, false, false, null));
    }

    private void HandleForgotten(AbsoluteLayout sender)
    {
        CompletionSource?.TrySetResult(new SigninResult(false, false, false, true, false, null));
    }

    private void HandleSignup(AbsoluteLayout sender)
    {
        CompletionSource?.TrySetResult(new SigninResult(false, false, true, false, false, null));
    }
}
