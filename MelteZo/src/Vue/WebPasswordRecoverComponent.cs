using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using NGettext;
using VueSharp;

namespace MelteZo.Vue;

/// <summary>
/// Password recovery screen: the web recovery page of the web pages' host. Reaching that page's
/// completion address shows the success step, whose "ACCEDI" ends the Present task with the
/// password recovered; going back ends it without.
/// </summary>
public class WebPasswordRecoverComponent : PushableComponent<PasswordRecoverResult>, LocalizableElement
{
    private const string RecoverPath = "password-recovery";
    private const string CompletedPath = "/completed";

    private AppConfigurationProvider ConfigurationProvider { get; }
    private WebPasswordRecoverWizardPage? WebPasswordRecoverWizardPage { get; set; }
    private string? CompletedPage { get; set; }
    private TaskCompletionSource<PasswordRecoverResult>? CompletionSource { get; set; }

    public WebPasswordRecoverComponent(AppConfigurationProvider configurationProvider)
    {
        ConfigurationProvider = configurationProvider;
    }

    public VisualElement OwnLayout => WebPasswordRecoverWizardPage!;

    /// <summary>
    /// A new completion source is created on every call, so only the latest caller's task receives
    /// the result; PresentInternal is not awaited.
    /// </summary>
    public Task<PasswordRecoverResult> Present(object? state)
    {
        CompletionSource = new TaskCompletionSource<PasswordRecoverResult>();
        PresentInternal();
        return CompletionSource.Task;
    }

    public Task Prepare()
    {
        EnsureLayout();
        WebPasswordRecoverWizardPage?.OnPushed();

        return Task.CompletedTask;
    }

    public Task Release()
    {
        WebPasswordRecoverWizardPage?.OnPopped();
        WebPasswordRecoverWizardPage = null;

        return Task.CompletedTask;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        EnsureLayout();
        WebPasswordRecoverWizardPage?.ApplyLocalization(catalog);
    }

    private void EnsureLayout()
    {
        WebPasswordRecoverWizardPage ??= new WebPasswordRecoverWizardPage();
    }

    private async Task PresentInternal()
    {
        EnsureLayout();

        var appConfiguration = await ConfigurationProvider.GetAppConfiguration();
        var recoverPage = $"{appConfiguration.WebPagesBaseUri}{RecoverPath}";
        CompletedPage = $"{recoverPage}{CompletedPath}";

        WebPasswordRecoverWizardPage?.Configure(recoverPage, HandleNavigating, HandleSubmitOrBack);
        WebPasswordRecoverWizardPage?.Initialize(typeof(WebPasswordRecover));
    }

    /// <summary>
    /// The web page reports every address it loads; its completion address means the new password
    /// was saved.
    /// </summary>
    private void HandleNavigating(string url)
    {
        if (CompletedPage != null && url.StartsWith(CompletedPage, StringComparison.OrdinalIgnoreCase))
        {
            WebPasswordRecoverWizardPage?.PresentStep<PasswordRecoverSuccess>();
        }
    }

    /// <summary>
    /// The success step submits ("ACCEDI"), the web step only goes back.
    /// </summary>
    private void HandleSubmitOrBack(AbsoluteLayout sender, bool mustSubmit)
    {
        CompletionSource?.TrySetResult(new PasswordRecoverResult(mustSubmit));
    }
}
