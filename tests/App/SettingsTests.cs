/*
 * Exercises the Settings tab of a signed-in customer through the simulated phone. Most tests start
 * through StartOnSettings, walk wizard steps found by Step, and check the results against screen
 * text, verification codes read from the backend console, the launcher log, Airship's contact tags
 * or the fingerprint plugin's recorded requests. A wizard page keeps all its steps in the tree, so
 * Step picks the single visible step of a type. In limits lookups to one element's descendants so
 * that controls of other steps are not hit. Tests that restart the world must read world.Phone
 * again afterwards.
 */
using System.Text.RegularExpressions;
using AirshipDotNet;
using Host;
using MelteZo.Ux;
using MelteZo.Ux.Pages.Settings_Components;
using MelteZo.Vue;
using Microsoft.Maui.Controls;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xunit;

namespace MelteZo.Tests.App;

/// <summary>
/// The Settings tab of a signed-in customer: the profile, change of email and password,
/// notification preferences, deletion of the profile, privacy and credits.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// Credentials that sign in on a freshly started world. NewEmail is an address not yet in use.
    /// </summary>
    private const string Email = "mario.rossi@example.com";
    private const string Password = "Mario.2024";
    private const string NewEmail = "mario.nuovo@example.com";

    [Fact]
    public async Task TheSettingsTabShowsTheCustomerAndTheBiometricSwitchAsksForTheCheck()
    {
        // Setting Biometry to fingerprint makes the device offer biometric checks, so the profile
        // shows the switch.
        await using var world = await World.Start(settings => settings.Biometry = "fingerprint");
        var phone = world.Phone;
        await phone.SignIn(Email, Password);
        // Dismisses the prompt shown after sign-in in this world, so the Settings tab can be
        // reached.
        await phone.TapText("MAGARI PIÙ TARDI");
        await OpenSettings(phone);

        var screen = await phone.DescribeScreen();
        // The profile shows the initials, the full name and the email.
        foreach (var text in new[] { "MR", "Mario Rossi", Email })
            Assert.Contains(text, screen);

        var biometricSwitch = await phone.Read(() => phone.Find<Switch>());
        // CrossFingerprint.Requests is static and keeps growing across tests, so the counts are
        // taken relative to this baseline.
        var checks = CrossFingerprint.Requests.Count;
        try
        {
            // A failed check must be counted and leave the switch off; a successful one turns it
            // on.
            CrossFingerprint.AuthenticationOutcome = FingerprintAuthenticationResultStatus.Failed;
            await phone.Tap(biometricSwitch);
            Assert.Equal(checks + 1, CrossFingerprint.Requests.Count);
            Assert.False(await phone.Read(() => biometricSwitch.IsToggled));

            CrossFingerprint.AuthenticationOutcome = FingerprintAuthenticationResultStatus.Succeeded;
            await phone.Tap(biometricSwitch);
            Assert.Equal(checks + 2, CrossFingerprint.Requests.Count);
            Assert.True(await phone.Read(() => biometricSwitch.IsToggled));
        }
        finally
        {
            // Restores the static outcome so that later tests see successful checks, even if an
            // assert above threw.
            CrossFingerprint.AuthenticationOutcome = FingerprintAuthenticationResultStatus.Succeeded;
        }
    }

    [Fact]
    public async Task TheEmailChangesWithTheCodeSentToTheNewAddressAndTheCustomerIsSignedOut()
    {
        await using var world = await StartOnSettings();
        var phone = world.Phone;
        await phone.TapText("Modifica email");

        var changeEmail = await Step<ChangeEmail>(phone);
        var confirm = await In<Button>(phone, changeEmail);
        // Neither a malformed address nor the current address enables the button.
        foreach (var notANewEmail in new[] { "mario.nuovo", Email })
        {
            await phone.Type(await In<Entry>(phone, changeEmail), notANewEmail);
            Assert.False(await phone.Read(() => confirm.IsEnabled), notANewEmail);
        }
        // An address already held by another customer passes the client checks but is rejected
        // with the error shown.
        await phone.Type(await In<Entry>(phone, changeEmail), "giulia.bianchi@example.com");
        await phone.Tap(confirm);
        Assert.Contains("Email già utilizzata", await phone.DescribeScreen());

        await phone.Type(await In<Entry>(phone, changeEmail), NewEmail);
        Assert.True(await phone.Read(() => confirm.IsEnabled));
        await phone.Tap(confirm);
        var confirmation = await Step<ChangeEmailConfirm>(phone);
        // Each send logs a code for the new address, so a resend brings the count from one to two.
        Assert.Single(Codes(world, NewEmail));
        await phone.Tap(await In<Label>(phone, confirmation, l => l.FormattedText?.ToString().Contains("Invia di nuovo") == true));
        Assert.Equal(2, Codes(world, NewEmail).Count);

        // The most recently logged code is the one typed in.
        await phone.Type(await In<Entry>(phone, confirmation), Codes(world, NewEmail).Last());
        await phone.Tap(await In<Button>(phone, confirmation));
        var completed = await Step<ChangeEmailCompleted>(phone);
        await phone.Tap(await In<Button>(phone, completed));

        // A completed email change signs the customer out. The new email then signs in with the
        // unchanged password.
        await AssertSignedOut(phone);
        await phone.SignIn(NewEmail, Password);
        await OpenSettings(phone);
        Assert.Contains(NewEmail, await phone.DescribeScreen());
    }

    [Fact]
    public async Task TheCodePageTakesOnlySixDigitsAndAWrongCodeShowsTheError()
    {
        await using var world = await StartOnSettings();
        var phone = world.Phone;
        await phone.TapText("Modifica email");
        var changeEmail = await Step<ChangeEmail>(phone);
        await phone.Type(await In<Entry>(phone, changeEmail), NewEmail);
        await phone.Tap(await In<Button>(phone, changeEmail));

        var confirmation = await Step<ChangeEmailConfirm>(phone);
        var code = await In<Entry>(phone, confirmation);
        var continueButton = await In<Button>(phone, confirmation);
        // Five digits, a letter among digits, and a lone symbol each keep Continue disabled.
        foreach (var notACode in new[] { "12345", "12a456", "(" })
        {
            await phone.Type(code, notACode);
            Assert.False(await phone.Read(() => continueButton.IsEnabled), notACode);
        }

        var rightCode = Codes(world, NewEmail).Single();
        // A wrong code that is still six digits: the right code plus one, wrapped at 1,000,000 and
        // zero-padded. For example 999999 becomes 000000 and 000041 becomes 000042.
        await phone.Type(code, ((int.Parse(rightCode) + 1) % 1_000_000).ToString("D6"));
        await phone.Tap(continueButton);
        Assert.Contains("Errore del server, attendi qualche secondo", await phone.DescribeScreen());
        // The completed step is already in the tree but stays hidden after a rejected code; it
        // turns visible only after the right one.
        Assert.False(await phone.Read(() => Ui.Descendants(phone.Screen()).OfType<ChangeEmailCompleted>().Single().IsVisible));

        await phone.Type(code, rightCode);
        await phone.Tap(continueButton);
        Assert.True(await phone.Read(() => Ui.Descendants(phone.Screen()).OfType<ChangeEmailCompleted>().Single().IsVisible));
    }

    [Fact]
    public async Task ThePasswordChangesWithTheRightCurrentPasswordAndTheNewOneSignsIn()
    {
        await using var world = await StartOnSettings();
        var phone = world.Phone;
        await phone.TapText("Modifica password");

        var passwordChange = await Step<PasswordChange>(phone);
        // A wrong current password with matching new ones reaches the backend, which rejects it.
        await TypePasswords(phone, passwordChange, "Sbagliata.1", "Nuova.2025", "Nuova.2025");
        var continueButton = await In<Button>(phone, passwordChange);
        await phone.Tap(continueButton);
        Assert.Contains("Controlla i dati inseriti e riprova", await phone.DescribeScreen());

        // Typing replaces the earlier text in all three entries before the same button is tapped
        // again.
        await TypePasswords(phone, passwordChange, Password, "Nuova.2025", "Nuova.2025");
        await phone.Tap(continueButton);
        var completed = await Step<PasswordChangeCompleted>(phone);
        await phone.Tap(await In<Button>(phone, completed));

        await AssertSignedOut(phone);
        await phone.SignIn(Email, "Nuova.2025");
        await OpenSettings(phone);
        Assert.IsType<SettingsComponent>(phone.Foremost);
    }

    [Fact]
    public async Task PasswordsOutsideTheRuleOrNotMatchingKeepTheButtonDisabled()
    {
        await using var world = await StartOnSettings();
        var phone = world.Phone;
        await phone.TapText("Modifica password");

        var passwordChange = await Step<PasswordChange>(phone);
        var continueButton = await In<Button>(phone, passwordChange);
        // New passwords that differ from each other disable the button and show the mismatch
        // message.
        await TypePasswords(phone, passwordChange, Password, "Nuova.2025", "Nuova.2026");
        Assert.False(await phone.Read(() => continueButton.IsEnabled));
        Assert.Contains("Le password non coincidono", await phone.DescribeScreen());

        // A new password without the capital letter and punctuation that the accepted ones have
        // breaks the rule.
        await TypePasswords(phone, passwordChange, Password, "nuova2025", "nuova2025");
        Assert.False(await phone.Read(() => continueButton.IsEnabled));
        Assert.Contains("La password non è corretta", await phone.DescribeScreen());

        // Back to the index and in again: the page takes new passwords as the first time.
        await phone.Tap(await phone.Read(() => (Element)passwordChange.FindByName("Back")));
        await phone.TapText("Modifica password");
        // The same passwordChange reference still works after leaving, because the step instance
        // is kept while its inputs start afresh.
        await TypePasswords(phone, passwordChange, Password, "Nuova.2025", "Nuova.2025");
        Assert.True(await phone.Read(() => continueButton.IsEnabled));
    }

    [Fact]
    public async Task NotificationPreferencesAreSentAsContactTagsAndKeptForTheNextStart()
    {
        await using var world = await StartOnSettings();
        var phone = world.Phone;

        // The index keeps the "Imposta notifiche" row hidden; its tap handler opens the page.
        await OpenNotificationSettings(phone);
        var page = await Step<NotificationSettingsPage>(phone);
        // The switches are set through IsToggled on the looper rather than by taps.
        await phone.Looper.Run(() =>
        {
            SwitchOf(page, "FuelSwitch").IsToggled = true;
            SwitchOf(page, "NorthSwitch").IsToggled = true;
        });
        // The contact tags are read only after Back, so the assertions expect them to be sent by
        // the time the page is left.
        await phone.Tap(await phone.Read(() => (Element)page.FindByName("Back")));

        // ContactTagGroups maps each tag group to its tags. Each group here must hold exactly the
        // one chosen value.
        var tags = Airship.Instance.ContactTagGroups;
        Assert.Equal(["fuel"], tags["product_preferences"]);
        Assert.Equal(["Nord"], tags["area_preferences"]);

        await world.Restart();
        phone = world.Phone;
        await phone.SignIn(Email, Password);
        await OpenSettings(phone);
        await OpenNotificationSettings(phone);
        page = await Step<NotificationSettingsPage>(phone);
        var toggled = await phone.Read(() => new[] { "FuelSwitch", "ChargingSwitch", "NorthSwitch", "CenterSwitch", "SouthSwitch" }
            .Select(name => SwitchOf(page, name).IsToggled).ToArray());
        // Values follow the name order above: fuel and north on, charging, centre and south off.
        Assert.Equal(new[] { true, false, true, false, false }, toggled);
    }

    [Fact]
    public async Task DeletingTheProfileAsksFirstThenDeletesTheCustomerAndSignsOut()
    {
        await using var world = await StartOnSettings();
        var phone = world.Phone;

        await phone.TapText("Cancella Profilo");
        Assert.Contains("Sei sicuro di voler cancellare il tuo profilo?", await phone.DescribeScreen());
        await phone.TapText("Torna indietro");
        Assert.IsType<SettingsComponent>(phone.Foremost);
        Assert.DoesNotContain("Sei sicuro di voler cancellare il tuo profilo?", await phone.DescribeScreen());

        await phone.TapText("Cancella Profilo");
        // The confirmation popup's CONTINUA label confirms the deletion.
        await phone.Tap(await In<Label>(phone, await phone.Read(() => phone.Find<Popup2>()), l => l.Text == "CONTINUA"));

        await AssertSignedOut(phone);
        await phone.SignIn(Email, Password);
        // Once the profile is deleted, the same credentials are rejected with the generic error.
        Assert.Contains("Controlla i dati inseriti e riprova", await phone.DescribeScreen());
    }

    [Fact]
    public async Task PrivacyOpensTheConfiguredAddressAndCreditsShowTheCreditsPage()
    {
        await using var world = await StartOnSettings();
        var phone = world.Phone;

        await phone.TapText("Privacy");
        // The launcher logs the browser request with the backend's privacy address.
        Assert.Contains($"browser {world.BackendRoot}/privacy", phone.Launchers.Opened);

        await phone.TapText("Credits");
        var credits = await Step<CreditsPage>(phone);
        // The credits come as inline HTML. A different source type yields null, which fails the
        // Contains assert.
        var html = await phone.Read(() => (In(credits).OfType<WebView>().Single().Source as HtmlWebViewSource)?.Html);
        Assert.Contains("L'app MelteZo usa le seguenti librerie", html);
    }

    /// <summary>
    /// Back on the stations tab, whose header offers to sign in again.
    /// </summary>
    private static async Task AssertSignedOut(Phone phone)
    {
        Assert.IsType<ServiceStationsComponent>(phone.Foremost);
        Assert.Contains("ACCEDI", await phone.DescribeScreen());
    }

    /// <summary>
    /// The Settings tab, the root page's third.
    /// </summary>
    private static Task OpenSettings(Phone phone) => phone.SelectTab(2);

    /// <summary>
    /// The app started, signed in, on the customer's profile.
    /// </summary>
    private static async Task<World> StartOnSettings()
    {
        // Signs in and selects the Settings tab; the caller owns the returned world and must
        // dispose it.
        var world = await World.Start();
        await world.Phone.SignIn(Email, Password);
        await OpenSettings(world.Phone);
        return world;
    }

    /// <summary>
    /// Matches the first descendant whose text is exactly "Imposta notifiche", whether or not it is
    /// visible.
    /// </summary>
    private static async Task OpenNotificationSettings(Phone phone) =>
        await phone.Tap(await phone.Read(() => In(phone.Screen()).First(e => Ui.TextOf(e) == "Imposta notifiche")));

    private static async Task TypePasswords(Phone phone, PasswordChange page, params string[] passwords)
    {
        // The entries are taken in tree order: current, new, then confirmation. More passwords
        // than entries would index out of range.
        var entries = await phone.Read(() => In(page).OfType<Entry>().ToList());
        for (var i = 0; i < passwords.Length; i++)
            await phone.Type(entries[i], passwords[i]);
    }

    /// <summary>
    /// Returns every code logged for the email, oldest first. The email is escaped so its dots
    /// match literally, and {{6}} in the interpolated string is the regex quantifier {6}.
    /// </summary>
    private static List<string> Codes(World world, string email) =>
        Regex.Matches(world.BackendConsole.ToString(), $@"\[code\] email code for {Regex.Escape(email)}: (\d{{6}})")
            .Select(m => m.Groups[1].Value).ToList();

    /// <summary>
    /// The cast throws if the named element is not a Switch.
    /// </summary>
    private static Switch SwitchOf(NotificationSettingsPage page, string name) => (Switch)page.FindByName(name);

    /// <summary>
    /// Single throws when no step of type T is visible, or when more than one is.
    /// </summary>
    private static Task<T> Step<T>(Phone phone) where T : WizardStep =>
        phone.Read(() => Ui.Descendants(phone.Screen()).OfType<T>().Single(s => s.IsVisible));

    /// <summary>
    /// Without match, the first descendant of type T is taken. First throws if nothing qualifies.
    /// </summary>
    private static Task<T> In<T>(Phone phone, Element within, Func<T, bool>? match = null) where T : Element =>
        phone.Read(() => In(within).OfType<T>().First(e => match?.Invoke(e) ?? true));

    private static IEnumerable<Element> In(Element within) => Ui.Descendants(within);

}
