/*
 * End-to-end tests of the app's cards tab, run against a started World whose Phone signs in, taps,
 * swipes and reads the screen as text. Most tests start through StartOnCards, which signs in and
 * waits until the first card's transactions have loaded, so every later step acts on a ready
 * screen. The card carousel is driven by index through Swipe, and action sheets through Pick,
 * which clicks the item by its text in the last Android AlertDialog shown. Each action is followed
 * by a settle or a wait, so assertions read the screen only after the app has reacted.
 */
using System.Globalization;
using Host;
using MelteZo.Ux;
using MelteZo.Vue;
using Microsoft.Maui.Controls;
using Xunit;
using AlertDialog = Android.App.AlertDialog;

namespace MelteZo.Tests.App;

public class CardsTests
{
    [Fact]
    public async Task TheCardsTabShowsTheCustomersCardsWithBalanceAndTransactions()
    {
        // The first card, index 0, is shown without any swipe. Its available 554,70€ plus consumed
        // 245,30€ gives the 800,00€ monthly limit, so the three amounts shown must agree.
        await using var world = await World.Start();
        var phone = world.Phone;
        await phone.SignIn("mario.rossi@example.com", "Mario.2024");
        await phone.SelectTab(1);

        var screen = await phone.WaitFor("Ultimi movimenti");
        // The balance date is today and the transaction date is yesterday, formatted in it-IT and
        // lowercased, so these texts change with the day the test runs.
        foreach (var text in new[] { "ROSSI TRASPORTI SRL", "AB123CD", "70 ••••••••••• 5014", "06.28",
                     "554,70€", "245,30€", "Limite mese 800,00€", $"Saldo aggiornato al {DateTime.Today:dd'/'MM'/'yyyy}",
                     "GASOLIO • 1,729 €/l", "Veltalix Milano Centrale", "78,15 €", "Via Vittor Pisani 10, Milano",
                     DateTime.Today.AddDays(-1).ToString("dd MMM yyyy", new CultureInfo("it-IT")).ToLower() })
            Assert.Contains(text, screen);
        // With the toggle left at its default, only fuel transactions are listed, so no EV charge
        // appears.
        Assert.DoesNotContain("EV RICARICA", screen);

        // Index 1 is the blocked card and index 2 the card awaiting authorization; each status
        // banner is read after waiting for that card's masked number.
        await Swipe(phone, 1);
        Assert.Contains("CARTA BLOCCATA", await phone.WaitFor("70 ••••••••••• 5022"));
        await Swipe(phone, 2);
        Assert.Contains("IN ATTESA DI AUTORIZZAZIONE", await phone.WaitFor("70 ••••••••••• 5030"));
    }

    [Fact]
    public async Task TheToggleShowsFuelOrEvTransactionsAndMoreLoadAtTheEndOfTheList()
    {
        // Passes the option that sets the remote configuration's number_of_transactions_in_page to
        // 3, so one page of the first card's list stops before the 74,26 € transaction.
        await using var world = await World.Start(null, "--transactions-in-page", "3");
        var phone = world.Phone;
        await phone.SignIn("mario.rossi@example.com", "Mario.2024");
        await phone.SelectTab(1);
        Assert.DoesNotContain("74,26 €", await phone.WaitFor("85,95 €"));

        // Reaching the end of the list loads the next page, and only then does 74,26 € appear.
        await phone.ScrollToEnd();
        await phone.WaitFor("74,26 €");

        // Switching to "Elettrico" replaces the list with EV transactions, and no fuel line
        // remains.
        await phone.TapText("Elettrico");
        var screen = await phone.WaitFor("EV RICARICA DC • 0,690 €/kWh");
        Assert.Contains("EV RICARICA AC • 0,550 €/kWh", screen);
        Assert.DoesNotContain("GASOLIO", screen);
    }

    [Fact]
    public async Task AddingACardLinksOnlyAValidKnownNumber()
    {
        await using var world = await StartOnCards();
        var phone = world.Phone;
        await phone.TapText("Aggiungi");
        Assert.IsType<AddNewCardComponent>(phone.Foremost);

        var entry = await phone.Read(() => phone.Find<Entry>());
        // Each number is typed in turn, and the button's enabled state is checked after each. A
        // stray character and the 16-digit number keep it disabled, while the 17-digit number
        // enables it. That number has a valid format but is not linked to any card, so tapping
        // gives the not-found message.
        foreach (var (number, isValid) in new[] { ("(", false), ("7083100100000599", false), ("70831001000009999", true) })
        {
            await phone.Type(entry, number);
            Assert.Equal(isValid, await phone.Read(() => phone.Find<Button>(b => b.Text == "COLLEGA CARTA").IsEnabled));
        }
        await phone.TapText("COLLEGA CARTA");
        Assert.Contains("Carta non trovata", await phone.DescribeScreen());

        // A known number is linked; the new card becomes the fourth one, reached at index 3, and
        // shows its own plate.
        await phone.Type(entry, "70831001000005998");
        await phone.TapText("COLLEGA CARTA");
        await phone.WaitFor("78,15 €");
        await Swipe(phone, 3);
        Assert.Contains("OP246QR", await phone.WaitFor("70 ••••••••••• 5998"));
    }

    [Fact]
    public async Task RemovingTheOnlyCardLeavesTheEmptyState()
    {
        // This customer has a single card, ending 5048, so removing it must bring up the empty
        // state that invites the customer to add a card.
        await using var world = await StartOnCards("giulia.bianchi@example.com", "Giulia!2024");
        var phone = world.Phone;

        await TapCardIcon(phone);
        await phone.TapText("Altre azioni");
        await Pick("Rimuovi la carta", phone);
        await phone.WaitFor("Rimozione carta completata");
        await phone.TapText("CONTINUA");

        var screen = await phone.WaitFor("Aggiungi una nuova\nCarta carburante");
        Assert.DoesNotContain("5048", screen);
    }

    [Fact]
    public async Task LockAndUnlockShowTheCardAndHowToAskForIt()
    {
        await using var world = await StartOnCards();
        var phone = world.Phone;

        // The app does not lock the card itself: it shows the card's details and asks the customer
        // to contact their company administrator.
        await TapCardIcon(phone);
        await phone.TapText("Altre azioni");
        await Pick("Blocca carta", phone);
        Assert.IsType<LockCardComponent>(phone.Foremost);
        var screen = await phone.DescribeScreen();
        foreach (var text in new[] { "70 ••••••••••• 5014", "AB123CD", "06.28",
                     "Contatta il tuo referente aziendale e chiedi di bloccare la carta attraverso il portale di amministrazione" })
            Assert.Contains(text, screen);
        await phone.TapText("CHIUDI");

        // On the already blocked card at index 1, the icon's sheet offers the unlock item
        // directly, without going through "Altre azioni".
        await Swipe(phone, 1);
        await phone.WaitFor("CARTA BLOCCATA");
        await TapCardIcon(phone);
        await Pick("Sblocca la carta", phone);
        Assert.IsType<UnlockCardComponent>(phone.Foremost);
        screen = await phone.DescribeScreen();
        foreach (var text in new[] { "70 ••••••••••• 5022", "EF456GH", "03.27",
                     "Contatta il tuo referente aziendale e chiedi di sbloccare la carta attraverso il portale di amministrazione" })
            Assert.Contains(text, screen);
    }

    [Fact]
    public async Task ContactingSupportOpensTheDialerAndTheMailComposer()
    {
        await using var world = await StartOnCards();
        var phone = world.Phone;

        await TapCardIcon(phone);
        await phone.TapText("Altre azioni");
        await Pick("Contatta l'assistenza", phone);
        Assert.IsType<ContactSupportComponent>(phone.Foremost);
        await phone.TapText("CHIAMA L'ASSISTENZA");
        await phone.TapText("SCRIVI UNA MAIL");

        // Launchers records what the app asked to open. The mail subject carries the full card
        // number, while the screen shows it masked.
        Assert.Contains("phone 800000000", phone.Launchers.Opened);
        Assert.Contains("e-mail to support@fuelservice.example subject Assistenza per carta carburante 70831001000005014", phone.Launchers.Opened);
    }

    [Fact]
    public async Task ThePinOfAnActiveCardShowsOnItsBackAndHidesAgain()
    {
        // Passes the option that sets pin_display_self_destruction_timer_ms to 2500. The first
        // card is active, which a PIN request needs.
        await using var world = await StartOnCards("mario.rossi@example.com", "Mario.2024", "--pin-display-ms", "2500");
        var phone = world.Phone;

        await TapCardIcon(phone);
        await phone.TapText("MOSTRA IL PIN");
        Assert.Contains("4821", await phone.DescribeScreen());

        // The wait matches the configured timer; after it, the PIN must be gone and the button
        // shown again.
        await Task.Delay(2500);
        await phone.Settle();
        var screen = await phone.DescribeScreen();
        Assert.DoesNotContain("4821", screen);
        Assert.Contains("MOSTRA IL PIN", screen);
    }

    [Fact]
    public async Task APendingCardSendsANewAuthorizationRequest()
    {
        await using var world = await StartOnCards();
        var phone = world.Phone;
        // Index 2 is the card awaiting authorization, the only one that offers a new authorization
        // request.
        await Swipe(phone, 2);
        await phone.WaitFor("Carta in attesa di autorizzazione");

        await phone.TapText("NUOVA RICHIESTA DI AUTORIZZAZIONE");

        Assert.Contains("Hai inviato una nuova richiesta di autorizzazione per la carta, controlla la tua casella email",
            await phone.WaitFor("Nuova richiesta inviata"));
    }

    [Fact]
    public async Task TheChosenFavouriteCardLeadsTheHeaderAndIsKeptForTheNextStart()
    {
        await using var world = await StartOnCards();
        var phone = world.Phone;
        // The card at index 2 is made the default, so the home tab's header leads with its 600,00€
        // balance.
        await Swipe(phone, 2);
        await phone.WaitFor("Carta in attesa di autorizzazione");
        await TapCardIcon(phone);
        await Pick("Imposta come predefinita", phone);
        await phone.SelectTab(0);
        await phone.WaitFor("600,00€");

        // Tapping the header opens the card selector. Choosing the card ending 5022 puts its
        // 380,00€ balance in the header.
        await phone.TapText("600,00€");
        var screen = await phone.DescribeScreen();
        foreach (var text in new[] { "Seleziona carta carburante", "Saldo disponibile 554,70€", "Saldo disponibile 380,00€" })
            Assert.Contains(text, screen);
        await phone.TapText("•• 5022");
        Assert.Contains("•• 5022", await phone.WaitFor("380,00€"));

        // After a restart and a new sign-in, the header still shows the card ending 5022, so the
        // last choice is kept across starts.
        await world.Restart();
        await world.Phone.SignIn("mario.rossi@example.com", "Mario.2024");
        Assert.Contains("•• 5022", await world.Phone.WaitFor("380,00€"));
    }

    /// <summary>
    /// The app started, signed in, on the customer's cards.
    /// </summary>
    private static async Task<World> StartOnCards(string email = "mario.rossi@example.com",
        string password = "Mario.2024", params string[] backendOptions)
    {
        // The options are handed to World.Start; those used in this file match the VeltalixApi
        // stub's command line.
        var world = await World.Start(null, backendOptions);
        await world.Phone.SignIn(email, password);
        await world.Phone.SelectTab(1);
        // Waiting for the transactions title makes sure the tab has loaded before the caller acts.
        await world.Phone.WaitFor("Ultimi movimenti");
        return world;
    }

    private static async Task Swipe(Phone phone, int index)
    {
        // The swipe runs through phone.Looper, and Settle then lets the app finish its reaction
        // before the caller reads the screen.
        await phone.Looper.Run(() => phone.Find<CardCoverFlow>().SwipeTo(index));
        await phone.Settle();
    }

    /// <summary>
    /// The icon in the corner of the card shown.
    /// </summary>
    private static async Task TapCardIcon(Phone phone) =>
        await phone.Tap(await phone.Read(() => phone.FindIcon("actionable_icon.png")));

    /// <summary>
    /// Taps the item of the action sheet shown.
    /// </summary>
    private static async Task Pick(string item, Phone phone)
    {
        // The item is chosen by the position of its text in the list of the dialog shown last, so
        // the sheet must already be open when this is called.
        await phone.Looper.Run(() => AlertDialog.LastShown!.ClickItem(AlertDialog.LastShown.Items.ToList().IndexOf(item)));
        await phone.Settle();
    }
}
