/*
 * Drives the fuel-card screen. It registers handlers on the CardsPage, loads the card list, the
 * selected card's balance and pages of fuel or EV transactions, and pushes each result into the
 * page. Load is the shared routine: it loads cards, then card info, then the first transaction
 * page, and each step runs only if the one before it succeeded. Handlers for reload buttons,
 * fuel/EV switching, card deletion and carousel swipes all end in Load with different skip flags.
 * Two flags are checked between awaits. _pageWasDestroyed stops results from reaching a torn-down
 * page, and _loadingInProgress blocks swipes and deletes while a load runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Platforms.Android.Handlers;
using MelteZo.Provider.Core;
using MelteZo.Push.Model;
using MelteZo.Push.Service;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Ux;
using MelteZo.Xform;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using NGettext;
using VueSharp;

namespace MelteZo.Vue
{
	/// <summary>
	/// Every page call goes through ?., so while OwnLayout is unset or not a CardsPage those calls
	/// do nothing.
	/// </summary>
	public class CardsComponent : TabbedComponent, AnynumousDeniedComponent, LocalizableElement
	{
		/// <summary>
		/// Set for the duration of Load. HandleCardChanged ignores swipes while it is set, and
		/// HandleDeleteCard refuses to start.
		/// </summary>
		private bool _loadingInProgress;
		/// <summary>
		/// Set by OnDestroyed and cleared by OnMounting. Load checks it after its awaits so a slow
		/// response is not pushed into a destroyed page.
		/// </summary>
		private bool _pageWasDestroyed;
		/// <summary>
		/// Next 1-based page to request for the EV list. LoadTransactions advances it from the page
		/// number the aggregator reports.
		/// </summary>
		private int _currentPageEv;
		private int _currentPageFuel;
		/// <summary>
		/// Chooses which counter and which list LoadTransactions uses. OnDestroyed does not reset
		/// it, so the fuel/EV choice survives a remount.
		/// </summary>
		private bool _isShowingFuel;
		
		// V-Data

		private CatalogProvider CatalogProvider { get; }
		private FuelCardProvider FuelCardProvider { get; }
		private Router Router { get; }
		private MelteZoStore MelteZoStore { get; }
		private UtilizerProvider UtilizerProvider { get; }
		private Messenger Messenger { get; }
		private ComponentFactory ComponentFactory { get; }
		private ITriggerHandler TriggerHandler { get; }
		private AppConfigurationProvider ConfigurationProvider { get; }
		private CardsPage CardsPage { get; set; }
		/// <summary>
		/// Id of the card whose info Load last started loading. HandleCardChanged compares the
		/// settled carousel selection with it to decide whether a reload is needed.
		/// </summary>
		private string CurrentLoadedFuelCardId { get; set; }
		private DateTime CardChangedEventTimestamp { get; set; }
		/// <summary>
		/// Guards HandleDeleteCard against a second delete starting while one is in flight.
		/// </summary>
		private bool IsActing { get; set; }
		private FuelCardTransactionsAggregator FuelCardTransactionsAggregator { get; }

		// V-LifeCycle
		public CardsComponent(CatalogProvider catalogProvider, FuelCardProvider fuelCardProvider, UtilizerProvider utilizerProvider, Router router, MelteZoStore melteZoStore, AppConfigurationProvider configurationProvider, Messenger messenger, ComponentFactory componentFactory, ITriggerHandler triggerHandler, FuelCardTransactionsAggregator fuelCardTransactionsAggregator)
		{
			CatalogProvider = catalogProvider;
			FuelCardProvider = fuelCardProvider;
			Router = router;
			MelteZoStore = melteZoStore;
			ConfigurationProvider = configurationProvider;
			UtilizerProvider = utilizerProvider;
			Messenger = messenger;
			ComponentFactory = componentFactory;
			TriggerHandler = triggerHandler;
			FuelCardTransactionsAggregator = fuelCardTransactionsAggregator;
			_currentPageEv = 1;
			_currentPageFuel = 1;
			_isShowingFuel = true;
		}

		public override Microsoft.Maui.Controls.VisualElement OwnLayout
		{
			get => CardsPage;
			// A value of any other type becomes null through the as cast, and Configure is then
			// skipped. Each delegate routes one page event to the matching handler below.
			set
			{
				CardsPage = value as CardsPage;

				CardsPage?.Configure(
					// Callback per OnCreditCardBoxTapped
					() => HandleAddFuelCardBoxTapped(),
					// Callback per OnEditCardTapped
					(DisplayFuelCard cardSelected, bool isLocked) => HandleOpenCardActionSheet(cardSelected, isLocked),
					// Callback per OnCardChanged
					(DisplayFuelCard cardSelected, int cardSelectedIndex) => HandleCardChanged(cardSelected, cardSelectedIndex),
					// Callback per HandleCarouselUserInteractionDetected
					() => HandleCarouselUserInteractionDetected(),
					// Callback per HandleRequestedSupportContact
					(DisplayFuelCard selectedCard) => HandleRequestedSupportContact(selectedCard),
					// Callback per HandleSendNewAuthorizationRequest
					(DisplayFuelCard selectedCard) => HandleSendNewAuthorizationRequest(selectedCard),
					// Callback per HandleLoadMoreTransactions
					() => HandleLoadMoreTransactions(),
					// Callback per pulsante messaggio in TransactionBoxMessage
					() => HandleEmptyTransactionBoxMessageButtonClicked(),
					// Callback per ricaricare info su click del pulsante di try reload sul placeholder
					() => HandleReloadCardsCarousel(),
					// Callback per ricaricare i dati su click del pulsante di try reload sul placeholder
					() => HandleReloadCardInfo(),
					// Callback per ricaricare le transazioni su click del pulsante di try reload sul placeholder
					() => HandleReloadTransactions(),
					// Callback su click di riprendere pin per scaduto
					(DisplayFuelCard selectedCard) => HandlePinRequestAuthorization(selectedCard),
					// Callback su click tasto info richieste
					() => HandleInfoTapped(),
					// Callback su cambio tra transazioni carburante ed elettriche
					(bool isFuel) => HandleSwitchFuelEv(isFuel)
				);
			}
		}

		// V-LifeCycle

		public override Task OnDestroyed()
		{
			// Set before the page teardown so that any Load still awaiting a provider stops
			// updating the page.
			_pageWasDestroyed = true;

			// New destroy logic
			CardsPage?.DestroyPlaceholder(true, true, true);
			CardsPage?.DestroyCardCarouselContext();
			
			// Counters go back to the first page so the next mount starts both lists fresh.
			_currentPageEv = 1;
			_currentPageFuel = 1;

			return Task.CompletedTask;
		}

		public override async Task OnMounted(object state)
		{
			// A full load on mount; the store's card list is reused if one is already held.
			await Load(skipLoadCards: false, skipLoadCardInfo: false);
		}

		public override async Task OnMounting()
		{
			// Cleared first so a Load started after this mount is allowed to update the page
			// again.
			_pageWasDestroyed = false;
			CardsPage?.Initialize();
			
			var currentCatalog = await CatalogProvider.GetLocalCatalog();
			CardsPage?.InitializeCarousel(currentCatalog);
		}

		public override void ConfigureLayout()
		{
		}

		public void ApplyLocalization(ICatalog catalog)
		{
			CardsPage?.ApplyLocalization(catalog);
		}

		// ---
		private async Task Load(bool skipLoadCards, bool skipLoadCardInfo)
		{
			_loadingInProgress = true;

			var loadCardsDidSucceed = true;

			if (skipLoadCards == false)
			{
				var cardsCallResult = CallResult.Success;

				// The provider is called only when the store holds no list; an empty but non-null
				// list is reused. HandleDeleteCard commits null to force a fetch.
				if (MelteZoStore.State.CardState.Cards == null)
				{
					cardsCallResult = await LoadCardsInternal();
				}

				// A fixed 250 ms pause, applied only on Android, before the page gets the card
				// list.
				if (DeviceInfo.Platform == DevicePlatform.Android)
				{
					await Task.Delay(250);
				}

				// When the store already had cards, the result stays Success and the chain goes
				// on.
				loadCardsDidSucceed = cardsCallResult == CallResult.Success;

				// Sincronizzazione ID carta del profilo
				string preferredFuelCardId = null;

				// Only a Customer has a favorite card to sync; for anyone else the carousel gets
				// no preferred id.
				if (MelteZoStore.State.ProfileState.CurrentUtilizer is Customer currentCustomer)
				{
					await currentCustomer.SyncFavoriteCard(MelteZoStore.State.CardState.Cards, MelteZoStore, UtilizerProvider);
					preferredFuelCardId = currentCustomer.CurrentCardId;
				}

				if (_pageWasDestroyed == false) CardsPage?.Update(MelteZoStore.State.CardState.Cards, preferredFuelCardId, !loadCardsDidSucceed);
			}

			// With skipLoadCards the success flag stays true, so info and transactions reload for
			// whatever the carousel has selected.
			if (loadCardsDidSucceed && _pageWasDestroyed == false)
			{
				DisplayFuelCard currentFuelCard = GetCurrentFuelCard();

				if (currentFuelCard != null)
				{
					CurrentLoadedFuelCardId = currentFuelCard.Id;

					var isWaitingCard = currentFuelCard.IsPendingAuthorization;

					// A card pending authorization gets the pending template and no scroll
					// animation. Neither its balance nor its transactions are loaded.
					if (isWaitingCard == true)
					{
						CardsPage?.SetEnableScrollAnimation(false);
						CardsPage?.PresentPendingAuthCardTemplate(false);
					}

					var loadCardInfoDidSucceed = true;

					// When skipped, loadCardInfoDidSucceed stays true, which lets a
					// transactions-only reload go ahead.
					if (skipLoadCardInfo == false && isWaitingCard == false)
					{
						var (cardInfoCallResult, cardInfo) = await LoadCardInfoInternal(CurrentLoadedFuelCardId.ToString(CultureInfo.InvariantCulture));

						loadCardInfoDidSucceed = cardInfoCallResult == CallResult.Success;

						var currentDateTimeOfLoading = DateTime.Now;

						if (_pageWasDestroyed == false) CardsPage?.Update(cardInfo, currentDateTimeOfLoading, !loadCardInfoDidSucceed);
					}

					if (loadCardInfoDidSucceed == true && isWaitingCard == false)
					{
						// The list is filled anew, so its transactions start from the first page.
						_currentPageEv = 1;
						_currentPageFuel = 1;

						var (transactionsCallResult, transactions) = await LoadTransactions();

						var loadTransactionsDidSucceed = transactionsCallResult == CallResult.Success;

						if (_pageWasDestroyed == false)
						{
							CardsPage?.Update(transactions, !loadTransactionsDidSucceed);

							var configuration = await ConfigurationProvider.GetAppConfiguration();
							var detectedTransactionsCount = transactions?.Count() ?? 0;

							// The page may offer more only after a full page arrived. Example:
							// with NumberOfTransactionsInPage = 20, a count of 20 to 39 gives
							// true, 19 means the list ended, and 40 or more gives false.
							var canLoadMore = loadTransactionsDidSucceed == true && detectedTransactionsCount >= configuration.NumberOfTransactionsInPage && detectedTransactionsCount < 2 * configuration.NumberOfTransactionsInPage;

							CardsPage?.SetInfiniteScrollingCanLoadMore(canLoadMore);

							if (loadTransactionsDidSucceed == true)
								CardsPage?.SetEnableScrollAnimation(true);
						}
					}
				}
				else
				{
					// Nessuna card attiva
					CardsPage?.DestroyPlaceholder(true, true, true);
				}
			}

			// Cleared only after every step, so swipes and deletes are refused for the whole
			// chain.
			_loadingInProgress = false;
		}

		/// <summary>
		/// Load reads the cards back from the store afterwards, so only the CallResult is returned
		/// here.
		/// </summary>
		private async Task<CallResult> LoadCardsInternal()
		{
			var callResult = await ProviderExtensions.LoadFuelCards(
				null,
				this.MelteZoStore,
				this.FuelCardProvider
			);

			return callResult;
		}

		/// <summary>
		/// The local catalog is passed along so the returned balance can carry localized texts.
		/// </summary>
		private async Task<(CallResult, DisplayFuelCardBalance)> LoadCardInfoInternal(string fuelCardId)
		{
			ICatalog currentCatalog = await this.CatalogProvider.GetLocalCatalog();

			(CallResult callResult, DisplayFuelCardBalance cardInfo) = await ProviderExtensions.LoadFuelCardBalance(
				null,
				fuelCardId,
				this.MelteZoStore,
				this.FuelCardProvider,
				currentCatalog
			);

			return (callResult, cardInfo);
		}

		/// <summary>
		/// With no card selected this returns Success and an empty array. When the aggregator
		/// returns null it yields FuelCardTransactionsLoadingError with null items and leaves both
		/// counters unchanged.
		/// </summary>
		private async Task<(CallResult, IEnumerable<TransactionElement>)> LoadTransactions()
		{
			CallResult result = CallResult.Neutral;

			var currentFuelCardId = GetCurrentFuelCardId();

			IEnumerable<DisplayFuelCardTransaction> displayFuelCardTransactions = null;

			if (currentFuelCardId == null)
			{
				result = CallResult.Success; // Torna vuoto ma OK (es. nessuna carta attiva)
				displayFuelCardTransactions = new DisplayFuelCardTransaction[] { };
				return (result, displayFuelCardTransactions);
			}

			var configuration = await ConfigurationProvider.GetAppConfiguration();

			// The hard cast requires the current utilizer to be a Customer. Anything else throws
			// here, after the configuration has been fetched.
			var customerId = ((Customer)MelteZoStore.ProfileModule.State.CurrentUtilizer).Id;

			// Only the counter of the list on screen is used, so fuel and EV keep separate
			// positions.
			var targetPage = _isShowingFuel ? _currentPageFuel : _currentPageEv;

			// Chiediamo i dati tramite l'Aggregator
			var (providerPageNumber, transactions) = await FuelCardTransactionsAggregator.AggregateLoadedTransactions(
				_isShowingFuel,
				targetPage,
				customerId,
				currentFuelCardId,
				configuration.NumberOfTransactionsInPage
			);

			if (transactions != null)
			{
				result = CallResult.Success;

				// The counter follows the page number the aggregator reports, not targetPage.
				// Example: a request for page 2 answered with page 3 makes the next request ask
				// for page 4.
				if (_isShowingFuel)
					_currentPageFuel = providerPageNumber + 1;
				else
					_currentPageEv = providerPageNumber + 1;

				// Trasformazione in modelli per la UI
				displayFuelCardTransactions = transactions.ToDisplayFuelCardTransactions();
				var currentCatalog = await CatalogProvider.GetLocalCatalog();

				// Applichiamo la localizzazione
				foreach (DisplayFuelCardTransaction displayTx in displayFuelCardTransactions)
				{
					displayTx.ApplyLocalization(currentCatalog);
				}
			}
			else
			{
				result = CallResult.FuelCardTransactionsLoadingError;
			}

			return (result, displayFuelCardTransactions);
		}

		/// <summary>
		/// The selection comes from the carousel, not the store; it is null when there is no page
		/// or no selected card.
		/// </summary>
		private string GetCurrentFuelCardId()
		{
			DisplayFuelCard selectedCard = CardsPage?.GetSelectedCardFromCarousel();
			return selectedCard?.Id;
		}

		private DisplayFuelCard GetCurrentFuelCard()
		{
			return CardsPage?.GetSelectedCardFromCarousel();
		}

		/// <summary>
		/// Integer division gives the page that the next item would fall on. Example: 45 items with
		/// 20 per page gives 45 / 20 + 1 = 3.
		/// </summary>
		private async Task<int> GetCurrentListPageNumber()
		{
			var configuration = await ConfigurationProvider.GetAppConfiguration();
			return ((CardsPage)OwnLayout).GetCurrentTransactionsNumber() / configuration.NumberOfTransactionsInPage + 1;
		}

		// V-Callbacks

		private async Task<(CallResult, IEnumerable<TransactionElement>)> HandleLoadMoreTransactions()
		{
			var (callResult, transactionElements) = await LoadTransactions();

			var configuration = await ConfigurationProvider.GetAppConfiguration();

			var detectedTransactionsCount = transactionElements?.Count() ?? 0;

			var canLoadMore = detectedTransactionsCount >= configuration.NumberOfTransactionsInPage && detectedTransactionsCount < 2 * configuration.NumberOfTransactionsInPage;

			CardsPage?.SetInfiniteScrollingCanLoadMore(canLoadMore);

			return (callResult, transactionElements);
		}

		private void HandleInfoTapped()
		{
			Messenger.PresentInfoPopup();
		}

		/// <summary>
		/// Waits a fixed 1500 ms, then shows the request-sent popup and reports true.
		/// </summary>
		private async Task<bool> HandleSendNewAuthorizationRequest(DisplayFuelCard selectedCard)
		{
			await Task.Delay(1500);

			Messenger.PresentNewCardAuthorizationRequestSendedPopup();
			return true;
		}

		/// <summary>
		/// The support screen is pushed without awaiting its result, so the returned task completes
		/// at once.
		/// </summary>
		private Task HandleRequestedSupportContact(DisplayFuelCard selectedCard)
		{
			TriggerHandler.HandleTrigger(new HasIssue(DateTime.Now));
			_ = Router.PushComponent<ContactSupportComponent, bool>(selectedCard);
			return Task.CompletedTask;
		}

		private async Task HandleReloadCardsCarousel()
		{
			await Load(skipLoadCards: false, skipLoadCardInfo: false);
		}

		/// <summary>
		/// The page is updated with (false, true, true) before Load skips the card list and reloads
		/// info and transactions.
		/// </summary>
		private async Task HandleReloadCardInfo()
		{
			CardsPage?.Update(false, true, true);
			await Load(skipLoadCards: true, skipLoadCardInfo: false);
		}

		/// <summary>
		/// Load runs with both skip flags, so only the transactions are fetched again, for a
		/// non-pending card.
		/// </summary>
		private async Task HandleReloadTransactions()
		{
			CardsPage?.Update(false, false, true);
			await Load(skipLoadCards: true, skipLoadCardInfo: true);
		}

		/// <summary>
		/// async void: the page cannot await this navigation, and an exception from it is not seen
		/// by the caller.
		/// </summary>
		private async void HandleEmptyTransactionBoxMessageButtonClicked()
		{
			await Router.MountComponent<ServiceStationsComponent>(props: null);
		}

		private void HandleCarouselUserInteractionDetected()
		{
		}

		/// <summary>
		/// A snapshot of the shown transactions and their state, taken at the first swipe of a
		/// burst. It is used to restore the list if the carousel settles back on the same card.
		/// </summary>
		private List<TransactionElement> LatestTransactionElements { get; set; }
		private string LatestTransactionState { get; set; }
		/// <summary>
		/// Each swipe disables infinite scroll and animation, takes the snapshot if none is held,
		/// updates the page, waits SelectedCardDelayMs, then acts only if no newer swipe came. A
		/// swipe during a load still restamps the time, so any earlier waiting call also does
		/// nothing.
		/// </summary>
		private async void HandleCardChanged(DisplayFuelCard cardSelected, int cardSelectedIndex)
		{
			try
			{
				// Every carousel event restamps this time. Only the call whose full delay passes
				// with no newer event does any work (see the check after the delay). Older calls
				// find a newer stamp and fall through.
				CardChangedEventTimestamp = DateTime.Now;
				var cardChangedEventTimestamp = CardChangedEventTimestamp;

				if (_loadingInProgress == true)
					return;

				CardsPage?.SetInfiniteScrollingCanLoadMore(false);
				CardsPage?.SetEnableScrollAnimation(false);

				if (LatestTransactionElements == null) {
					LatestTransactionElements = CardsPage?.GetCurrentTransactions();
					LatestTransactionState = CardsPage?.GetCurrentTransactionState();
				}

				CardsPage?.Update(false, false, true);

				var appConfig = await ConfigurationProvider.GetAppConfiguration();
				var delay = appConfig.SelectedCardDelayMs;

				await Task.Delay(delay);

				DisplayFuelCard freshCard = CardsPage?.GetSelectedCardFromCarousel();

				// Example: with SelectedCardDelayMs = 300, a swipe at 0 ms and another at 200 ms.
				// The first call wakes at 300 ms and finds the second swipe's stamp, so it does
				// nothing. The second wakes at 500 ms, finds its own stamp and loads.
				if (CardChangedEventTimestamp == cardChangedEventTimestamp)
				{
					// A different card drops the snapshot and reloads that card's info and
					// transactions from page 1.
					if (freshCard != null && freshCard.Id != CurrentLoadedFuelCardId)
					{
						LatestTransactionElements = null;
						LatestTransactionState = null;
						await TryLoadNewCardData();
					}
					else if (freshCard != null)
					{
						// Same card as before: the snapshot is restored, or an error list is shown
						// when no state was captured, and the pending template wins if the card is
						// pending.
						bool pendingAuth = freshCard.IsPendingAuthorization;

						if (LatestTransactionState != null)
						{
							// Siamo in "risveglio" da "pendingAuth", senza questa nuova card non avevamo un sistema per ricaricare le Tx
							if (LatestTransactionElements != null)
							{
								// The literal "Error" is the only state string that marks the
								// restored list as failed.
								var txError = LatestTransactionState == "Error";

								CardsPage?.Update(LatestTransactionElements, txError);

								if (!txError && !pendingAuth)
									CardsPage?.SetEnableScrollAnimation(true);
							}
						}
						else if (!pendingAuth)
						{
							// La prima carica è fallita, quindi ricarichiamo con stato di errore
							CardsPage?.Update(null, true);
							CardsPage?.SetEnableScrollAnimation(false);
						}


						// The snapshot is kept while the card is pending and dropped once it has
						// been used on an active card.
						if (pendingAuth)
						{
							CardsPage?.SetEnableScrollAnimation(false);
							CardsPage?.PresentPendingAuthCardTemplate(false);
						}
						else
						{
							LatestTransactionElements = null;
							LatestTransactionState = null;
						}
					}
					else
					{
						// Nessuna carta
						CardsPage?.SetEnableScrollAnimation(false);
						LatestTransactionElements = null;
						LatestTransactionState = null;
					}
				}
			}
			catch (Exception)
			{
				// Any exception is swallowed here. Since the method is async void, it could not
				// reach the page anyway.
				CardsPage?.SetEnableScrollAnimation(false);
				LatestTransactionElements = null;
				LatestTransactionState = null;
			}
		}
		
		/// <summary>
		/// Both counters reset so the new card's transactions start at page 1.
		/// </summary>
		private async Task TryLoadNewCardData()
		{
			_currentPageEv = 1;
			_currentPageFuel = 1;
			await Load(skipLoadCards: true, skipLoadCardInfo: false);
		}

		private async Task HandleSwitchFuelEv(bool isFuel)
		{
			var wasFuel = _isShowingFuel;
			// Load still runs when the value did not change. Load also resets both counters once
			// card info succeeds.
			_isShowingFuel = isFuel;
			// Switching between fuel and EV resets both counters.
			if (wasFuel != _isShowingFuel)
			{
				_currentPageEv = 1;
				_currentPageFuel = 1;
			}

			await Load(skipLoadCards: true, skipLoadCardInfo: false);
		}

		/// <summary>
		/// Only a confirmed add updates the page and runs a full Load. Load calls the provider only
		/// when the store holds no card list.
		/// </summary>
		private async void HandleAddFuelCardBoxTapped()
		{
			var result = await Router.PushComponent<AddNewCardComponent, AddNewCardResult>(null);

			if (result.WasCardAdded)
			{
				CardsPage?.Update(true, false, false);
				await Load(skipLoadCards: false, skipLoadCardInfo: false);
			}
		}

		private async void HandleOpenCardActionSheet(DisplayFuelCard card, bool isLockedCard)
		{
			var actionSheetResult = string.Empty;
			var catalog = await CatalogProvider.GetLocalCatalog();

			// Keys are fixed commands and values are their localized labels. The tapped label is
			// mapped back to a key by value.
			var actionSheetLabels = new Dictionary<string, string>
			{
				{ "Annulla",					catalog.GetString("Annulla") },
				{ "Sblocca la carta",			catalog.GetString("Sblocca la carta") },
				{ "Rimuovi la carta",			catalog.GetString("Rimuovi la carta") },
				{ "Imposta come predefinita",	catalog.GetString("Imposta come predefinita") },
				{ "Contatta l'assistenza",		catalog.GetString("Contatta l'assistenza") },
				{ "Blocca carta",				catalog.GetString("Blocca carta") },
			};

			// Locked cards offer unlock and remove; other cards offer favorite, support, lock and
			// remove. Cancel is in the dictionary too and falls into the switch's default.
			if (isLockedCard)
			{
				actionSheetResult = await CustomActionSheetHandler.DisplayCustomActionSheet(CardsPage, null, actionSheetLabels["Annulla"], null, new string[] { actionSheetLabels["Sblocca la carta"], actionSheetLabels["Rimuovi la carta"] });
			}
			else
			{
				actionSheetResult = await CustomActionSheetHandler.DisplayCustomActionSheet(CardsPage, null, actionSheetLabels["Annulla"], null, new string[] { actionSheetLabels["Imposta come predefinita"], actionSheetLabels["Contatta l'assistenza"], actionSheetLabels["Blocca carta"], actionSheetLabels["Rimuovi la carta"] });
			}

			if (actionSheetResult != null)
			{
				// Example: tapping the translated label of "Blocca carta" finds that key and
				// pushes LockCardComponent. If no label matches, the default pair has a null key
				// and nothing runs.
				var commandLabel = actionSheetLabels.FirstOrDefault(x => x.Value == actionSheetResult);
				var command = commandLabel.Key;

				if (string.IsNullOrEmpty(command) == false)
				{
					switch (command)
					{
						case "Sblocca la carta":
							await Router.PushComponent<UnlockCardComponent, bool>(card);
							break;

						case "Rimuovi la carta":
							await HandleDeleteCard(card);
							break;

						case "Imposta come predefinita":
							// Only a Customer can set a favorite. The favorite balance is then
							// loaded into a new, empty balance object.
							if (MelteZoStore.State.ProfileState.CurrentUtilizer is Customer currentCustomer)
							{
								await currentCustomer.SyncFavoriteCard(card.Id, MelteZoStore);
								ProviderExtensions.LoadFavoriteFuelCardBalance(new DisplayFuelCardBalance(), MelteZoStore, this.FuelCardProvider, catalog);
							}
							break;

						case "Contatta l'assistenza":
							// Support uses the carousel's current card, not the card the sheet was
							// opened for.
							DisplayFuelCard selectedCard = CardsPage?.GetSelectedCardFromCarousel();
							await HandleRequestedSupportContact(selectedCard);
							break;

						case "Blocca carta":
							await Router.PushComponent<LockCardComponent, bool>(card);
							break;

						default:
							break;
					}
				}
			}
		}

		private async Task HandleDeleteCard(DisplayFuelCard card)
		{
			// Refused while a Load runs or another action is in flight.
			if (this._loadingInProgress || this.IsActing)
				return;

			this.IsActing = true;
			ICatalog catalog = await this.CatalogProvider.GetLocalCatalog();

			var mustShowSnackbar = true;
			string snackbarText = null;

			// A non-Customer returns here with no provider call and no snackbar.
			if (MelteZoStore.State.ProfileState.CurrentUtilizer is not Customer customer)
				return;

			CallResult callResult = await FuelCardProvider.DeleteFuelCard(customer.Id, card.Id);

			switch (callResult)
			{
				case CallResult.Success:
					// Per forzare la ricarica delle carte, impostiamo le carte a "null"
					this.MelteZoStore.Commit("SetFuelCards", null);
					this.HandleReloadCardsCarousel();

					// Mostro popup informativo e ricarico le carte, senza lo snackbar
					Messenger.PresentCardRemovalCompletePopup();
					mustShowSnackbar = false;
					break;

				// Connessione assente
				case CallResult.NoInternet:
					snackbarText = catalog.GetString("Connessione internet assente");
					break;

				// Carta non associata
				case CallResult.FuelCardNotAssociated:
					snackbarText = catalog.GetString("La carta non è associata");
					break;

				// Server non risponde
				case CallResult.ServerNotReachable:
					snackbarText = catalog.GetString("Il server non è raggiungibile");
					break;

				// Ops, problema!
				case CallResult.Error:
				case CallResult.MissingResponseOrSuccessValue:
					snackbarText = catalog.GetString("Errore del server, attendi qualche secondo");
					break;

				default:
					snackbarText = catalog.GetString("Si è verificato un errore, attendi qualche secondo");

					break;
			}

			if (mustShowSnackbar == true)
				Messenger.PresentSnackbar(snackbarText);

			// Reached on every path that made the provider call, which lets a later delete start.
			this.IsActing = false;
		}

		/// <summary>
		/// Shows the card's PIN from the backend on the card's back, and hides it again after the
		/// configuration's self-destruction time.
		/// </summary>
		private async Task HandlePinRequestAuthorization(DisplayFuelCard displayFuelCard)
		{
			(_, displayFuelCard.Pin) = await FuelCardProvider.GetCardPin(((Customer)MelteZoStore.State.ProfileState.CurrentUtilizer).Id, displayFuelCard.Id);
			// The PIN is assigned whatever the call result, then cleared after the configured
			// time. Example: PinDisplaySelfDestructionTimerMs = 30000 clears it 30 s after it
			// arrives.
			await Task.Delay((await ConfigurationProvider.GetAppConfiguration()).PinDisplaySelfDestructionTimerMs);
			displayFuelCard.Pin = null;
		}
	}
}
