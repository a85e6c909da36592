/*
 * Drives the app on a simulated phone against a local backend to test sign-in from end to end: the
 * popup that gates the Cards and Profile tabs, the full and the password-only sign-in forms, field
 * checks and backend errors, the fingerprint offer, sign-out, token expiry, and the signup and
 * password-recovery web pages. Every read of the UI goes through phone.Read, and the helpers work
 * inside the wizard step in front, so buttons with the same text on screens beneath it are not
 * hit. For the web pages, the test posts the form with its own HttpClient and then points the
 * app's WebView at the address where the backend's answer ends.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Views.InputMethods;
using Host;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Ux;
using MelteZo.Vue;
using Microsoft.Maui.Controls;
using Plugin.Fingerprint;
using Xunit;

namespace MelteZo.Tests.App;

public class SigninTests
{
    private const string Mario = "mario.rossi@example.com";
    private const string Giulia = "giulia.bianchi@example.com";
    /// <summary>
    /// Tab indexes for SelectTab. The sign-in popup names index 1 as "Carte" and index 2 as
    /// "Profilo".
    /// </summary>
    private const int Stations = 0;
    private const int Cards = 1;
    private const int Settings = 2;

    [Fact]
    public async Task SigningInOpensTheRequestedTabAndARememberedCustomerGivesOnlyThePassword()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        // While signed out, the Cards tab opens the authentication popup. Signing in from it must
        // land on the cards screen, the tab that was asked for.
        await phone.SelectTab(Cards);
        await TapIn(phone, await AuthenticationPopup(phone), "ACCEDI");
        await SignIn(phone, Mario, "Mario.2024");

        Assert.IsType<CardsComponent>(phone.Foremost);
        await phone.SelectTab(Stations);
        var header = await phone.DescribeScreen();
        // After sign-in, the stations header shows the customer's masked card ending and an amount
        // in Italian number format.
        Assert.Contains("•• 5014", header);
        Assert.Contains("554,70€", header);

        // After a restart the app still remembers the email. The simplified step has a single
        // Entry, for the password, and shows the email as text.
        await world.Restart();
        phone = world.Phone;
        await phone.SelectTab(Cards);
        var simplified = await Step(phone);
        Assert.IsType<SigninSimplified>(simplified);
        Assert.Single(await phone.Read(() => Ui.Descendants(simplified).OfType<Entry>().ToList()));
        Assert.Contains(Mario, await Texts(phone, simplified));

        await TapIn(phone, simplified, "Cambia utente");
        var full = await Step(phone);
        Assert.IsType<SigninFull>(full);
        // "Cambia utente" must open the full form with no field carried over from the remembered
        // customer.
        Assert.All(await phone.Read(() => Ui.Descendants(full).OfType<Entry>().ToList()), entry => Assert.True(string.IsNullOrEmpty(entry.Text)));

        // The keyboard shown over the form reaches the listener that the sign-in button follows.
        var keyboardShown = false;
        await phone.Looper.Run(() =>
        {
            ((KeyboardListener)phone.Services.GetService(typeof(KeyboardListener))!).KeyboardWillShow += (_, _) => keyboardShown = true;
            ((InputMethodManager)phone.Activity.GetSystemService(Context.InputMethodService)!).ShowSoftInput(null, ShowFlags.None);
        });
        Assert.True(keyboardShown);
    }

    [Fact]
    public async Task BadInputKeepsSigninDisabledAndAWrongPasswordShowsTheBackendError()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        // Without a popup in the way, the stations screen's own ACCEDI opens the sign-in wizard.
        await phone.TapText("ACCEDI");
        var step = await Step(phone);
        // The first Entry of the step is the email and the last is the password.
        var (email, password) = await phone.Read(() => (Ui.Descendants(step).OfType<Entry>().First(), Ui.Descendants(step).OfType<Entry>().Last()));
        var signin = await phone.Read(() => Ui.Descendants(step).OfType<FollowingButton>().Single());

        // An address cut off after "@" fails the email check, so the button stays disabled.
        await phone.Type(email, "mario.rossi@");
        Assert.False(signin.IsEnabled);
        Assert.Contains("L'email non è corretta", await phone.DescribeScreen());

        await phone.Type(email, Mario);
        // "mario2024" fails the password rule, while "Mario.2025" passes it. That password is
        // still wrong for this customer, so only the backend can refuse it.
        await phone.Type(password, "mario2024");
        Assert.False(signin.IsEnabled);
        Assert.Contains("La password non è corretta", await phone.DescribeScreen());

        await phone.Type(password, "Mario.2025");
        Assert.True(signin.IsEnabled);
        Assert.DoesNotContain("La password non è corretta", await phone.DescribeScreen());
        // Clearing the password turns the error back on, so the check runs on every change.
        await phone.Type(password, "");
        Assert.False(signin.IsEnabled);
        Assert.Contains("La password non è corretta", await phone.DescribeScreen());

        // A wrong password that passes the rule reaches the backend. The app stays on the sign-in
        // component and shows the backend's error.
        await phone.Type(password, "Mario.2025");
        await TapIn(phone, step, "ACCEDI");
        Assert.IsType<SigninComponent>(phone.Foremost);
        Assert.Contains("Controlla i dati inseriti e riprova", await phone.DescribeScreen());
    }

    [Fact]
    public async Task AGatedTabAsksForSigninNamingItsSection()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        await phone.SelectTab(Cards);
        var popup = await AuthenticationPopup(phone);
        Assert.Contains("Per visualizzare la sezione Carte devi prima effettuare l’accesso", await Texts(phone, popup));
        await TapIn(phone, popup, "ACCEDI");
        Assert.IsType<SigninFull>(await Step(phone));
        // Closing the sign-in step without signing in falls back to the stations tab, because the
        // cards screen was never opened.
        await Close(phone);
        Assert.IsType<ServiceStationsComponent>(phone.Foremost);

        await phone.TapText("ACCEDI");
        Assert.IsType<SigninFull>(await Step(phone));
        await Close(phone);

        await phone.SelectTab(Settings);
        popup = await AuthenticationPopup(phone);
        Assert.Contains("Per visualizzare la sezione Profilo devi prima effettuare l’accesso", await Texts(phone, popup));
        await TapIn(phone, popup, "ACCEDI");
        await SignIn(phone, Mario, "Mario.2024");
        Assert.IsType<SettingsComponent>(phone.Foremost);
    }

    [Fact]
    public async Task AnAcceptedBiometricSigninSignsInAtTheNextStartAndARefusalIsNotAskedAgain()
    {
        // The device reports a fingerprint sensor, so after a password sign-in the wizard offers
        // biometric sign-in.
        await using var world = await World.Start(settings => settings.Biometry = "fingerprint");
        var phone = world.Phone;

        await phone.TapText("ACCEDI");
        await SignIn(phone, Mario, "Mario.2024");
        var question = await Step(phone);
        Assert.IsType<SigninAskBiometric>(question);
        // Refusing for good means that, after a restart, the password alone signs in and goes
        // straight to the stations screen without the question.
        await TapIn(phone, question, "Non chiedermelo più");

        await world.Restart();
        phone = world.Phone;
        await phone.TapText("ACCEDI");
        await SignInWithPassword(phone, "Mario.2024");
        Assert.IsType<ServiceStationsComponent>(phone.Foremost);
        Assert.Contains("•• 5014", await phone.DescribeScreen());

        await SignOut(phone);
        await phone.TapText("ACCEDI");
        await SignIn(phone, Giulia, "Giulia!2024");
        // CrossFingerprint.Requests counts the authentications asked of the sensor. Enabling
        // fingerprint asks once (checks + 1). The next start asks again (checks + 2) and signs
        // Giulia in without typing, as her card ending shows.
        var checks = CrossFingerprint.Requests.Count;
        await TapIn(phone, await Step(phone), "ABILITA FINGERPRINT");
        Assert.Equal(checks + 1, CrossFingerprint.Requests.Count);

        await world.Restart();
        phone = world.Phone;
        Assert.Equal(checks + 2, CrossFingerprint.Requests.Count);
        Assert.Contains("•• 5048", await phone.DescribeScreen());
        await phone.SelectTab(Cards);
        Assert.IsType<CardsComponent>(phone.Foremost);
    }

    [Fact]
    public async Task SigningOutForgetsTheCredentialsAndAFailedTokenRefreshSignsOut()
    {
        // The extra arguments shorten the access token's life to 2 seconds, so the waits of 3
        // seconds below outlast it.
        await using var world = await World.Start(null, "--token-lifetime-seconds", "2");
        var phone = world.Phone;
        await phone.TapText("ACCEDI");
        await SignIn(phone, Giulia, "Giulia!2024");
        // A 5 km distance filter set while signed in must survive sign-out, as shown by the
        // Anonymous utilizer read below.
        await StationsTests.ApplyFilters(phone, "Distanza", "5 km");

        await SignOut(phone);
        Assert.IsType<ServiceStationsComponent>(phone.Foremost);
        Assert.Contains("ACCEDI", await phone.DescribeScreen());
        // The next start searches as the customer did, anonymously.
        var kept = await ((UtilizerProvider)phone.Services.GetService(typeof(UtilizerProvider))!).GetUtilizer();
        Assert.Equal(5, Assert.IsType<Anonymous>(kept).ServiceStationDistanceKm);
        await phone.SelectTab(Cards);
        await TapIn(phone, await AuthenticationPopup(phone), "ACCEDI");
        await SignIn(phone, Giulia, "Giulia!2024");

        // The access token expires; opening the cards again refreshes it.
        await Task.Delay(TimeSpan.FromSeconds(3));
        // Switching tabs makes the app call the backend with the expired token. The card ending
        // still shows afterwards, so the refresh succeeded.
        await phone.SelectTab(Stations);
        await phone.SelectTab(Cards);
        await phone.SelectTab(Stations);
        Assert.Contains("•• 5048", await phone.DescribeScreen());

        // The profile is deleted from another device, which ends this session on the backend.
        using var otherDevice = new HttpClient { BaseAddress = new Uri(world.BackendRoot) };
        // The other device signs in with its own client id and secret, and so gets a session apart
        // from the phone's.
        otherDevice.DefaultRequestHeaders.Add("X-Client-Id", "other-device");
        otherDevice.DefaultRequestHeaders.Add("X-Client-Secret", "other-device");
        var login = await otherDevice.PostAsJsonAsync("/login", new { grant_type = "password", username = Giulia, password = "Giulia!2024" });
        var data = JsonDocument.Parse(await login.Content.ReadAsStringAsync()).RootElement.GetProperty("data");
        // The customer is deleted through the account_ref and accessToken that come back from
        // /login.
        var delete = new HttpRequestMessage(HttpMethod.Delete, $"/customers/{data.GetProperty("account_ref").GetString()}");
        delete.Headers.Authorization = new AuthenticationHeaderValue("Bearer", data.GetProperty("accessToken").GetString());
        (await otherDevice.SendAsync(delete)).EnsureSuccessStatusCode();

        // Once the phone's token expires again, the refresh fails. The app must drop to the
        // signed-out state: no card ending, ACCEDI showing, and Cards gated by the popup again.
        await Task.Delay(TimeSpan.FromSeconds(3));
        await phone.SelectTab(Cards);
        await phone.SelectTab(Stations);
        var header = await phone.DescribeScreen();
        Assert.DoesNotContain("•• 5048", header);
        Assert.Contains("ACCEDI", header);
        await phone.SelectTab(Cards);
        await AuthenticationPopup(phone);
    }

    [Fact]
    public async Task SignupNeedsTheMandatoryTermsThenItsWebPageLeadsBackToSignin()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        await phone.TapText("ACCEDI");
        await phone.TapText("Non hai un account Veltalix? Registrati");

        var terms = await Step(phone);
        Assert.Contains("Dichiaro di aver letto l'informativa sulla privacy", await Texts(phone, terms));
        var switches = await phone.Read(() => Ui.Descendants(terms).OfType<Switch>().ToList());
        var next = await phone.Read(() => Ui.Descendants(terms).OfType<Button>().Single(b => b.Text == "CONTINUA"));
        // Three consent switches. Turning on the first two enables CONTINUA while the third stays
        // off, so only those two are required.
        Assert.Equal(3, switches.Count);
        await phone.Toggle(switches[0]);
        Assert.False(next.IsEnabled);
        await phone.Toggle(switches[1]);
        Assert.True(next.IsEnabled);
        await phone.Tap(next);

        var page = await WebPage(phone);
        // The page address carries one query parameter per switch with its answer. The same keys
        // are posted again with the form.
        Assert.Equal($"{world.BackendRoot}/web/signup?1=true&2=true&3=false", page);
        var end = await SubmitWebForm(world, "/web/signup", new()
        {
            ["1"] = "true", ["2"] = "true", ["3"] = "false", ["name"] = "Luca", ["surname"] = "Verdi",
            ["email"] = "luca.verdi@example.com", ["password"] = "Luca.2024"
        });
        // The app sees the address where the form ended and shows the signup success step.
        await phone.NavigateWebView(end);

        Assert.Contains("Account creato con successo", await phone.DescribeScreen());
        await TapIn(phone, await Step(phone), "ACCEDI");
        Assert.IsType<SigninFull>(await Step(phone));
    }

    [Fact]
    public async Task PasswordRecoveryWebPageLeadsBackToSignin()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        await phone.TapText("ACCEDI");
        await phone.TapText("Hai dimenticato la Password?");

        Assert.Equal($"{world.BackendRoot}/web/password-recovery", await WebPage(phone));
        await SubmitWebForm(world, "/web/password-recovery", new() { ["email"] = Mario });
        // The code is read from the backend's console output, because no email is actually sent.
        var code = await RecoveryCode(world, Mario);
        var end = await SubmitWebForm(world, "/web/password-recovery/confirm", new()
        {
            ["email"] = Mario, ["otp"] = code, ["password"] = "Mario.2025", ["password_confirmation"] = "Mario.2025"
        });
        await phone.NavigateWebView(end);

        Assert.Contains("Password modificata con successo", await phone.DescribeScreen());
        await TapIn(phone, await Step(phone), "ACCEDI");
        await SignIn(phone, Mario, "Mario.2025");
        Assert.Contains("•• 5014", await phone.DescribeScreen());
    }


    /// <summary>
    /// The step of a wizard page in front: the one raised last (highest ZIndex, then the later
    /// child); the steps it slid over stay visible beneath it.
    /// </summary>
    private static Task<WizardStep> Step(Phone phone) =>
        phone.Read(() => phone.FindAll<WizardStep>().OrderBy(step => step.ZIndex).Last());

    /// <summary>
    /// The authentication popup is the Popup that contains the "Accesso necessario" title.
    /// </summary>
    private static Task<Popup> AuthenticationPopup(Phone phone) =>
        phone.Read(() => phone.Find<Popup>(popup => Ui.Descendants(popup).Any(e => Ui.TextOf(e) == "Accesso necessario")));

    private static Task<List<string?>> Texts(Phone phone, Element scope) =>
        phone.Read(() => Ui.Descendants(scope).Select(Ui.TextOf).Where(text => text != null).ToList());

    /// <summary>
    /// Takes the first element under scope whose text matches exactly. This tells the step's ACCEDI
    /// apart from the one on the screen beneath it.
    /// </summary>
    private static async Task TapIn(Phone phone, Element scope, string text) =>
        await phone.Tap(await phone.Read(() => Ui.Descendants(scope).First(e => Ui.TextOf(e) == text)));

    /// <summary>
    /// Expects the full form: email in the first Entry, password in the second.
    /// </summary>
    private static async Task SignIn(Phone phone, string email, string password)
    {
        var step = await Step(phone);
        var entries = await phone.Read(() => Ui.Descendants(step).OfType<Entry>().ToList());
        await phone.Type(entries[0], email);
        await phone.Type(entries[1], password);
        await TapIn(phone, step, "ACCEDI");
    }

    private static async Task SignInWithPassword(Phone phone, string password)
    {
        var step = await Step(phone);
        Assert.IsType<SigninSimplified>(step);
        await phone.Type(await phone.Read(() => Ui.Descendants(step).OfType<Entry>().Single()), password);
        await TapIn(phone, step, "ACCEDI");
    }

    private static async Task SignOut(Phone phone)
    {
        await phone.SelectTab(Settings);
        await phone.TapText("Esci");
    }

    /// <summary>
    /// The sign-in step's close icon.
    /// </summary>
    private static async Task Close(Phone phone)
    {
        var step = await Step(phone);
        await phone.Tap(await phone.Read(() => Ui.Descendants(step).OfType<Image>().First()));
    }

    /// <summary>
    /// The code the backend sends to the email, as its console shows it.
    /// </summary>
    private static async Task<string> RecoveryCode(World world, string email)
    {
        // In the interpolated pattern "{{6}}" becomes the quantifier {6}, and the email is escaped
        // so that its dots match literally.
        var pattern = new Regex($@"\[code\] recovery code for {Regex.Escape(email)}: (\d{{6}})");
        // Polls every 100 ms, for about five seconds at most. If the line never shows up,
        // Groups[1].Value is an empty string and the confirm form fails.
        for (var attempt = 0; attempt < 50 && !pattern.IsMatch(world.BackendConsole.ToString()); attempt++)
            await Task.Delay(100);
        return pattern.Match(world.BackendConsole.ToString()).Groups[1].Value;
    }

    /// <summary>
    /// Null when the WebView's source is not a URL source.
    /// </summary>
    private static Task<string?> WebPage(Phone phone) =>
        phone.Read(() => (phone.Find<WebView>().Source as UrlWebViewSource)?.Url);

    /// <summary>
    /// What the web page does when its form is sent: posts it to the backend's page and follows its
    /// answer; returns the address the page ends on.
    /// </summary>
    private static async Task<string> SubmitWebForm(World world, string action, Dictionary<string, string> form)
    {
        using var browser = new HttpClient();
        var answer = await browser.PostAsync($"{world.BackendRoot}{action}", new FormUrlEncodedContent(form));
        answer.EnsureSuccessStatusCode();
        // HttpClient follows redirects by default, so RequestUri is the page the answer ended on,
        // not the action posted to.
        return answer.RequestMessage!.RequestUri!.ToString();
    }
}
