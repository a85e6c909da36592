/*
 * Drives a cards screen built from a card carousel, a balance box and a transaction list. The
 * carousel, balance box and headlines live in the ListView header, and the list rows come from
 * OwnContext.TransactionItems. A host first calls Configure to hand in callbacks, then
 * InitializeCarousel, which builds the carousel from the callbacks Configure stored; Initialize
 * resets the page and shows loading placeholders. Results arrive through the Update overloads and
 * PresentPendingAuthCardTemplate, which queue their work on the main thread and move each element
 * between Loading, Success, Error and Empty states. On Android the header starts at a fixed height
 * and is released to auto-size (HeightRequest -1) as content changes, while on iOS the transaction
 * update pins it to one of two heights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service;
using MelteZo.Ux.Pages.Cards_Components;
using MelteZo.Ux.Popups;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using InfiniteScrolling;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;
using static Microsoft.Maui.Controls.Application;
using Microsoft.Maui.Controls.Shapes;
using PanCardView;
using ContentPage = Microsoft.Maui.Controls.ContentPage;
using View = Microsoft.Maui.Controls.View;
using Microsoft.Maui.Devices;
using Sharpnado.CollectionView.Maui;
using Plugin.Fingerprint;
using Microsoft.Maui.Layouts;

namespace MelteZo.Ux;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
    #region Fields

    /// <summary>
    /// Header height applied on Android in the constructor. SetEnableScrollAnimation later
    /// subtracts the measured header height from it, e.g. a measured 400 gives a delta of 87.
    /// </summary>
    private const double InitialHeaderHeightOnAndroid = 487d;
    private const int NumberOfPlaceholder = 3;

    /// <summary>
    /// Difference between InitialHeaderHeightOnAndroid and the header height measured in
    /// SetEnableScrollAnimation; it is only set on the Android path.
    /// </summary>
    private double _deltaHeaderHeightOnAndroid;
    /// <summary>
    /// Reset to false by Initialize; SetEnableScrollAnimation is where it is turned on.
    /// </summary>
    private bool _enableScrollAnimation;
    /// <summary>
    /// Starts false in the constructor. When true, the collapsed balance text includes the
    /// currency, and Update(transactions) leaves the card info box and the iOS header height as
    /// they are.
    /// </summary>
    private bool _isEletric;

    /// <summary>
    /// Callbacks received by Configure and kept until InitializeCarousel passes them to a new
    /// carousel; DestroyAndInitializeCarousel reuses the same ones for every rebuild.
    /// </summary>
    private Action<DisplayFuelCard, bool> _actOnOpenCardActionSheet;
    private Action<DisplayFuelCard, int> _actOnCardChanged;
    private Action _actOnCarouselUserInteractionDetected;
    private Func<Task> _actOnReloadCardsCarousel;
    private Func<DisplayFuelCard, Task> _actOnSupportContactButtonTapped;
    private Func<DisplayFuelCard, Task<bool>> _actOnNewAuthorizationRequestButtonTapped;
    private Func<DisplayFuelCard, Task> _actOnPinRequestAuthorization;
    private CardCarouselElement _cardCarouselElement;
    private List<TransactionPlaceholderElement> _singletonTransactionPlaceholders;
    private bool _isDisplayingPlaceholders;
    /// <summary>
    /// Backing field written through SetInfiniteScrollingCanLoadMore.
    /// </summary>
    private bool _infiniteScrollingCanLoadMore;

    /// <summary>
    /// Set from the last argument of Configure.
    /// </summary>
    private Func<bool, Task> ActOnSwitchFuelEv;

    #endregion

    #region Properties

    #region ValuesForPopup

    /// <summary>
    /// Each callback property below skips the assignment when the new delegate equals the current
    /// one (same target and method) and raises OnPropertyChanged otherwise; the notification is
    /// raised on the page, while BindingContext is OwnContext.
    /// </summary>
    private Action<DisplayFuelCard, bool> ActOnOpenCardActionSheet
    {
        get => _actOnOpenCardActionSheet;
        set
        {
            if (Equals(_actOnOpenCardActionSheet, value))
            {
                return;
            }

            _actOnOpenCardActionSheet = value;
            OnPropertyChanged();
        }
    }

    private Action<DisplayFuelCard, int> ActOnCardChanged
    {
        get => _actOnCardChanged;
        set
        {
            if (Equals(_actOnCardChanged, value))
            {
                return;
            }

            _actOnCardChanged = value;
            OnPropertyChanged();
        }
    }

    private Action ActOnCarouselUserInteractionDetected
    {
        get => _actOnCarouselUserInteractionDetected;
        set
        {
            if (Equals(_actOnCarouselUserInteractionDetected, value))
            {
                return;
            }

            _actOnCarouselUserInteractionDetected = value;
            OnPropertyChanged();
        }
    }

    private Func<Task> ActOnReloadCardsCarousel
    {
        get => _actOnReloadCardsCarousel;
        set
        {
            if (Equals(_actOnReloadCardsCarousel, value))
            {
                return;
            }

            _actOnReloadCardsCarousel = value;
            OnPropertyChanged();
        }
    }

    private Func<DisplayFuelCard, Task> ActOnSupportContactButtonTapped
    {
        get => _actOnSupportContactButtonTapped;
        set
        {
            if (Equals(_actOnSupportContactButtonTapped, value))
            {
                return;
            }

            _actOnSupportContactButtonTapped = value;
            OnPropertyChanged();
        }
    }

    private Func<DisplayFuelCard, Task<bool>> ActOnNewAuthorizationRequestButtonTapped
    {
        get => _actOnNewAuthorizationRequestButtonTapped;
        set
        {
            if (Equals(_actOnNewAuthorizationRequestButtonTapped, value))
            {
                return;
            }

            _actOnNewAuthorizationRequestButtonTapped = value;
            OnPropertyChanged();
        }
    }

    private Func<DisplayFuelCard, Task> ActOnPinRequestAuthorization
    {
        get => _actOnPinRequestAuthorization;
        set
        {
            if (Equals(_actOnPinRequestAuthorization, value))
            {
                return;
            }

            _actOnPinRequestAuthorization = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region PageState

    /// <summary>
    /// Binding source for the XAML, assigned to BindingContext in the constructor; holds
    /// CurrentState and the TransactionItems collection that feeds ListBody.
    /// </summary>
    private Context OwnContext { get; }

    #endregion

    #region ElementVisuals

    private SectionHeadlineElement FuelCardHeadlineElement { get; }

    private SectionHeadlineElement EmptyCardsHeadlineElement { get; }

    private AddFuelCardBoxElement AddFuelCardBoxElement { get; }

    /// <summary>
    /// Null until InitializeCarousel runs; every rebuild replaces it with a fresh instance.
    /// </summary>
    private CardCarouselElement CardCarouselElement
    {
        get => _cardCarouselElement;
        set
        {
            if (Equals(_cardCarouselElement, value))
            {
                return;
            }

            _cardCarouselElement = value;
            OnPropertyChanged();
        }
    }

    private CardInfoElement CardInfoElement { get; }

    private SectionHeadlineElement TransactionsHeadlineElement { get; }


    #endregion

    #region TransactionsList

    private EmptyTransactionsElement EmptyTransactionsElement { get; }

    private PendingAuthorizationCardElement PendingAuthorizationCardElement { get; }

    private List<TransactionPlaceholderElement> SingletonTransactionPlaceholders
    {
        get => _singletonTransactionPlaceholders;
        set
        {
            if (Equals(_singletonTransactionPlaceholders, value))
            {
                return;
            }

            _singletonTransactionPlaceholders = value;
            OnPropertyChanged();
        }
    }

    private bool IsDisplayingPlaceholders
    {
        get => _isDisplayingPlaceholders;
        set
        {
            if (_isDisplayingPlaceholders == value)
            {
                return;
            }

            _isDisplayingPlaceholders = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Equal values raise no change notification, so repeated calls with the same flag are silent.
    /// </summary>
    private bool InfiniteScrollingCanLoadMore
    {
        get => _infiniteScrollingCanLoadMore;
        set
        {
            if (_infiniteScrollingCanLoadMore == value)
            {
                return;
            }

            _infiniteScrollingCanLoadMore = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region PopupContainer

    /// <summary>
    /// Popups shown through PopupContainer are placed in the PageContent AbsoluteLayout.
    /// </summary>
    Microsoft.Maui.Controls.AbsoluteLayout PopupContainer.Container => PageContent;

    #endregion

    #endregion

    #region Constructors

    /// <summary>
    /// Wires the list templates, sizes the header on Android, creates the page elements and binds
    /// the page to a new Context. The elements are only created here; Configure and Initialize set
    /// them up later.
    /// </summary>
    public CardsPage()
    {
        InitializeComponent();

        // A ListView's rows are cells: each template the selector picks wraps its row view in a
        // ViewCell.
        var transactionsTemplateSelector = (TransactionsTemplateSelector)ListBody.ItemTemplate;
        // The selector chooses one of these per item. The placeholder, empty and pending templates
        // are built in code, while the two transaction item templates are taken as they are from
        // page members.
        transactionsTemplateSelector.TransactionPlaceholderTemplate = CreateTransactionPlaceholderTemplate();
        transactionsTemplateSelector.TransactionItemTemplate = TransactionItemTemplate;
        transactionsTemplateSelector.TransactionItemEvTemplate = TransactionItemEvTemplate;
        // Passing the factory method means a new empty-transactions cell is built each time the
        // template is used.
        transactionsTemplateSelector.EmptyTransactionsTemplate = new DataTemplate(CreateEmptyTransactionsCell);
        transactionsTemplateSelector.PendingAuthorizationCardTemplate = CreatePendingAuthorizationItemTemplate();

        // Changes to the electric flag raised by the header reach the page through
        // OnIsEletricChanged.
        if (CardsHeaderControl != null)
        {
            CardsHeaderControl.IsEletricChanged += OnIsEletricChanged;
        }

        // Android starts with a fixed header height; later updates set it back to -1 so the header
        // measures itself.
        if(DeviceInfo.Platform == DevicePlatform.Android)
        {
            ((CardsHeader)ListBody.Header).HeightRequest = InitialHeaderHeightOnAndroid;
        }   

        OwnContext = new Context();

        // From here on, bindings resolve against OwnContext, not against the page.
        BindingContext = OwnContext;

        FuelCardHeadlineElement = new SectionHeadlineElementCards();
        EmptyCardsHeadlineElement = new SectionHeadlineElementEmptyCards();
        AddFuelCardBoxElement = new AddFuelCardBoxElement();

        CardInfoElement = new CardInfoElement();

        TransactionsHeadlineElement = new SectionHeadlineElementTransactions();

        EmptyTransactionsElement = new EmptyTransactionsElement();
        PendingAuthorizationCardElement = new PendingAuthorizationCardElement();

        _isEletric = false;
    }

    #endregion

    #region Appearing

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    #endregion

    #region LocalizableElement

    /// <summary>
    /// Sets the page title and the title label, then forwards the catalog to each element and to
    /// the list header so their texts come from the same catalog.
    /// </summary>
    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        Title = catalog.GetString("Carte");
        PageTitle.Text = Title;

        // The caption is upper-cased after translation, so the catalog entry keeps its normal
        // case.
        AmountAvailableLbl.Text = catalog.GetString("Saldo disponibile").ToUpper();
        
        FuelCardHeadlineElement.ApplyLocalization(catalog);
        EmptyCardsHeadlineElement.ApplyLocalization(catalog);

        AddFuelCardBoxElement.ApplyLocalization(catalog);

        CardInfoElement.ApplyLocalization(catalog);
        
        TransactionsHeadlineElement.ApplyLocalization(catalog);

        EmptyTransactionsElement.ApplyLocalization(catalog);
        
        PendingAuthorizationCardElement.ApplyLocalization(catalog);

        PendingAuthorizationCardElement.ApplyLocalization(catalog);

        ((CardsHeader)ListBody.Header)?.ApplyLocalization(catalog);
    }
    #endregion

    #region Configuration

    /// <summary>
    /// Stores the carousel callbacks for InitializeCarousel and wires the others straight into the
    /// elements and the header. It also hooks up infinite scrolling and the collapsed-cards tap.
    /// Each call adds another Scrolled handler and another tap recognizer.
    /// </summary>
    public void Configure(
        Action actOnAddFuelCardBoxTapped,
        Action<DisplayFuelCard, bool> actOnOpenCardActionSheet,
        Action<DisplayFuelCard, int> actOnCardChanged,
        Action actOnCarouselUserInteractionDetected,
        Func<DisplayFuelCard, Task> actOnSupportContactButtonTapped,
        Func<DisplayFuelCard, Task<bool>> actOnNewAuthorizationRequestButtonTapped,
        Func<Task<(Model.CallResult action, IEnumerable<TransactionElement> items)>> actOnLoadMoreTransactions,
        Action actOnEmptyTransactionBoxMessageButtonClicked,
        Func<Task> actOnReloadCardsCarousel,
        Func<Task> actOnReloadCardInfo,
        Func<Task> actOnReloadTransactions,
        Func<DisplayFuelCard, Task> actOnPinRequestAuthorization,
        Action actOnInfoTapped,
        Func<bool, Task> actOnSwitchFuelEv)
    {
        // Puts CurrentState back to Success, e.g. after an Update with no cards had set it to
        // Empty.
        OwnContext.CurrentState = "Success";

        // These are only kept here; the carousel receives them when InitializeCarousel builds it,
        // so Configure has to come first.
        ActOnOpenCardActionSheet = actOnOpenCardActionSheet;
        ActOnCardChanged = actOnCardChanged;
        ActOnCarouselUserInteractionDetected = actOnCarouselUserInteractionDetected;
        ActOnReloadCardsCarousel = actOnReloadCardsCarousel;
        ActOnSupportContactButtonTapped = actOnSupportContactButtonTapped;
        ActOnNewAuthorizationRequestButtonTapped = actOnNewAuthorizationRequestButtonTapped;
        ActOnPinRequestAuthorization = actOnPinRequestAuthorization;

        this.ListBody.Scrolled += HandleListBoxScrolled;
        
        // The same add-card callback serves both the headline link and the add-card box.
        FuelCardHeadlineElement.Configure(actOnAddFuelCardBoxTapped);
        AddFuelCardBoxElement.Configure(actOnAddFuelCardBoxTapped);
        
        EmptyTransactionsElement.Configure(actOnEmptyTransactionBoxMessageButtonClicked);

        ((CardsHeader)ListBody.Header)?.Configure(FuelCardHeadlineElement, CardInfoElement, TransactionsHeadlineElement, actOnReloadCardInfo, actOnReloadTransactions);

        AddFuelCardBoxVisual.Configure(AddFuelCardBoxElement);

        EmptyCardsSectionHeadline.Configure(EmptyCardsHeadlineElement);

        // Both hooks live on the TransactionItems collection that backs infinite scrolling.
        OwnContext.TransactionItems.OnCanLoadMore = HandleInfiniteScrollCanLoadMore;
        OwnContext.TransactionItems.OnLoadMore = async () =>
        {
            // Returns null unless the load call reports Ok with at least one item. For example, an
            // Ok result with zero items and a failed call both yield null; items is enumerated
            // once for Count and handed on as is.
            IEnumerable<TransactionElement> returnedItem = null;

            var (action, items) = await actOnLoadMoreTransactions();

            if (action == Model.CallResult.Ok
                && items != null
                && items.Count() > 0)
            {
                returnedItem = items;
            }
            
            return returnedItem;
        };
        
        // Tapping the collapsed-cards strip forwards to actOnInfoTapped; a null callback makes the
        // tap a no-op.
        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += (s, e) => 
        {
            actOnInfoTapped?.Invoke();
        };
        CollapsedCards.GestureRecognizers.Add(tapGestureRecognizer);

        ActOnSwitchFuelEv = actOnSwitchFuelEv;
    }

    /// <summary>
    /// Lets the host state whether another batch of transactions can be loaded.
    /// </summary>
    public void SetInfiniteScrollingCanLoadMore(bool value)
    {
        InfiniteScrollingCanLoadMore = value;
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Builds a new carousel from the callbacks kept by Configure, initializes it, and hands it to
    /// the list header with the reload callback and HandleCardCarouselLayoutChanged. It must run
    /// before the Update overloads that use CardCarouselElement, because they dereference it
    /// without a null check.
    /// </summary>
    public void InitializeCarousel(NGettext.ICatalog catalog)
    {
        CardCarouselElement = new CardCarouselElement();
        CardCarouselElement.Configure(
            ActOnOpenCardActionSheet,
            ActOnCardChanged,
            ActOnCarouselUserInteractionDetected,
            ActOnSupportContactButtonTapped,
            ActOnNewAuthorizationRequestButtonTapped,
            ActOnPinRequestAuthorization);
        CardCarouselElement.Initialize();

        ((CardsHeader)ListBody.Header)?.Configure(CardCarouselElement, ActOnReloadCardsCarousel, HandleCardCarouselLayoutChanged, catalog);
    }

    /// <summary>
    /// DestroyCardCarouselContext runs before the carousel is replaced; the rebuilt carousel reuses
    /// the callbacks Configure stored.
    /// </summary>
    public void DestroyAndInitializeCarousel(NGettext.ICatalog catalog)
    {
        DestroyCardCarouselContext();
        InitializeCarousel(catalog);
    }

    /// <summary>
    /// Returns the page to its first-load look: scroll animation off, header elements reset, list
    /// emptied, state Success, and each element initialized. Loading placeholders are added last.
    /// </summary>
    public void Initialize()
    {
        _enableScrollAnimation = false;

        ResetHeaderVisualElements();

        OwnContext.TransactionItems.Clear();

        OwnContext.CurrentState = "Success";
            
        // Thickness values are left, top, right, bottom. The card headlines get 30 on each side
        // with 28 above and 21 below, and the transactions headline gets 17 and 13.
        FuelCardHeadlineElement.Initialize(true, new Thickness(30, 28, 30, 21), Colors.Transparent);

        EmptyCardsHeadlineElement.Initialize("Success", false, false, new Thickness(30, 28, 30, 21), Colors.Transparent);

        AddFuelCardBoxElement.Initialize();

        CardInfoElement.Initialize();

        TransactionsHeadlineElement.Initialize(false, new Thickness(30, 17, 30, 13), Colors.Transparent);

        ((CardsHeader)ListBody.Header)?.Initialize();

        // Placeholders are added only after the list was cleared above.
        DisplayPlaceholders();
    }

    #endregion

    // Update Visual Elements

    #region Updating

    public void Update(IEnumerable<DisplayFuelCard> cards, string selectedFuelCardId, bool hasError)
    {
        // Queued on the main thread, so the caller returns before any view changes. With no error
        // and at least one card, the card info box goes to Loading while the carousel receives the
        // cards and the selected id. No cards switches the page to Empty. On error, the headline
        // stays in Success without its link and the carousel shows Error.
        MainThread.BeginInvokeOnMainThread(
            () =>
            {
                FuelCardHeadlineElement.Update(true, false);
                FuelCardHeadlineElement.DisposeCommand?.Execute(null);

                if (!hasError)
                {
                    // cards must not be null on the success path; it is enumerated here and again
                    // by the carousel update and Any.
                    if (cards.Count() > 0)
                    {
                        CardInfoElement.UpdateState("Loading");

                        FuelCardHeadlineElement.HasLink = true;
                        FuelCardHeadlineElement.UpdateState("Success");
                        FuelCardHeadlineElement.BackgroundColor = "white".GetResource<Color>();

                        CardCarouselElement.Update(cards, selectedFuelCardId);
                        CardCarouselElement.Update(false, "Success");

                        // The fuel/EV switch shows when a card can also charge.
                        CardsHeaderControl.ButtonsContainerControl.IsVisible = cards.Any(card => card.IsHybrid);
                    }
                    else
                    {
                        EmptyCardsHeadlineElement.DisposeCommand?.Execute(null);
                        CardCarouselElement.IsLoading = false;

                        // CurrentState stays Empty until Configure, Initialize or Update(bool,
                        // bool, bool) sets Success again.
                        OwnContext.CurrentState = "Empty";
                    }

                    // Runs on both the cards and the no-cards paths, but not on the error path.
                    CardCarouselElement.DisposeCommand?.Execute(null);
                }
                else
                {
                    // Releasing the fixed Android height lets the header resize to the error
                    // layout.
                    if(DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        ((CardsHeader)ListBody.Header).HeightRequest = -1;
                    }

                    FuelCardHeadlineElement.HasLink = false;
                    FuelCardHeadlineElement.UpdateState("Success");
                    FuelCardHeadlineElement.BackgroundColor = "white".GetResource<Color>();

                    TransactionsHeadlineElement.IsLoading = false;
                    CardCarouselElement.IsLoading = false;
                    CardCarouselElement.UpdateState("Error");

                    CardInfoElement.IsLoading = false;
                    StopPlaceholders();
                    EmptyCardsHeadlineElement.IsLoading = false;
                    EmptyCardsHeadlineElement.DisposeCommand?.Execute(null);
                }
            }
        );
    }

    public void Update(DisplayFuelCardBalance cardInfo, DateTime cardInfoReferenceDate, bool hasError)
    {
        MainThread.BeginInvokeOnMainThread(
            () =>
            {
                // Drops a successful result for a card that is no longer selected. If card B's
                // balance arrives after the user moved to card A, the ids differ and nothing
                // changes. Errors are shown whichever card they belong to.
                if (!hasError && cardInfo?.FuelCardId != GetSelectedCardFromCarousel()?.Id)
                {
                    return;
                }

                if (!hasError)
                {
                    CardInfoElement.IsLoading = false;
                    CardInfoElement.Update(cardInfo, cardInfoReferenceDate);
                    
                    // The collapsed balance text follows the current fuel/EV mode: with currency
                    // in EV mode, plain FormatBalance otherwise.
                    if (_isEletric)
                    {
                        CollapsedCardBalance.Text = cardInfo.FormatBalanceWithCurrency();
                    }
                    else
                    {
                        
                        CollapsedCardBalance.Text = cardInfo.FormatBalance();

                    }
                }
                else
                {
                    CardInfoElement.IsLoading = false;
                    CardInfoElement.UpdateState("Error");
                }
            }
        );
    }

    public void Update(IEnumerable<TransactionElement> transactions, bool hasError)
    {
        // Queued on the main thread, and placeholders are removed first. A successful non-empty
        // result is appended to the list, an empty one adds the empty-transactions row once, and
        // an error shows the headline in Error. Afterwards the header controls hidden by
        // GetCurrentTransactions are shown again.
        MainThread.BeginInvokeOnMainThread(
            () =>
            {
                KillPlaceholders();

                if (!hasError)
                {
                    if (transactions.Count() > 0)
                    {
                        // Skips UpdateState when the headline is already in Success, e.g. when a
                        // second batch arrives.
                        if(TransactionsHeadlineElement.CurrentState != "Success")
                        {
                            TransactionsHeadlineElement.UpdateState("Success");
                        }
                        
                        
                        TransactionsHeadlineElement.Show();

                        // Appends rather than replaces; Initialize is what clears the list.
                        OwnContext.TransactionItems.AddRange(transactions);
                    }
                    else
                    {
                        TransactionsHeadlineElement.Hide();

                        // The Contains check keeps a repeated empty result from adding a second
                        // empty row.
                        if (!OwnContext.TransactionItems.Contains(EmptyTransactionsElement))
                        {
                            OwnContext.TransactionItems.Add(EmptyTransactionsElement);
                        }
                    } 
                }
                else
                {
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        ((CardsHeader)ListBody.Header).HeightRequest = -1;
                    }

                    TransactionsHeadlineElement.Show();
                    TransactionsHeadlineElement.UpdateState("Error");
                }

                CardsHeaderControl.BoxViewSkeleton.IsVisible = false;
                // Enumerates transactions a second time; a lazy sequence is evaluated again here.
                // A failed load may hand in none.
                if (transactions?.Count() > 0)
                {
                    CardsHeaderControl.TransactionsHeadlineControl.IsVisible = true;
                }

                // In EV mode the card info box visibility and the iOS header height are left
                // untouched.
                if (!_isEletric)
                {
                    CardsHeaderControl.CardInfoBoxControl.IsVisible = true;

                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        // Visible fuel/EV buttons raise the pinned iOS header height from 550 to
                        // 630.
                        if (CardsHeaderControl.ButtonsContainerControl.IsVisible)
                        {
                            ((CardsHeader)ListBody.Header).HeightRequest = 630;
                        }
                        else
                        {
                            ((CardsHeader)ListBody.Header).HeightRequest = 550;
                        }
                        ListBody.InvalidateMeasure();
                    }
                }

                // Remeasures on every platform so the header visibility and height changes above
                // reach the list layout.
                ListBody.InvalidateMeasure();
            }
        );
    }

    public void PresentPendingAuthCardTemplate(bool newRequestSended = false)
    {
        // With newRequestSended true, only the pending element is reinitialized. Otherwise the
        // card info box and transactions headline are hidden, any placeholder rows are removed,
        // all loading flags are cleared, and the pending card is added to the list once.
        MainThread.BeginInvokeOnMainThread(
            () =>
            {
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    ((CardsHeader)ListBody.Header).HeightRequest = -1;
                }

                PendingAuthorizationCardElement.Initialize(newRequestSended);

                if (!newRequestSended)
                {
                    ((CardsHeader)ListBody.Header).CardInfoBoxControl.IsVisible = false;

                    // KillPlaceholders only runs when a placeholder row is actually present.
                    if (OwnContext.TransactionItems != null &&
                        OwnContext.TransactionItems.Any(item => item is TransactionPlaceholderElement))
                    {
                        KillPlaceholders();
                    }

                    TransactionsHeadlineElement.Hide();

                    // This Update is itself queued on the main thread, so it runs after the rest
                    // of this block, including the Add below.
                    Update(false, false, false);

                    if (!OwnContext.TransactionItems.Contains(PendingAuthorizationCardElement))
                    {
                        OwnContext.TransactionItems.Add(PendingAuthorizationCardElement);
                    }
                }
            });
    }

    public void Update(bool cardsIsLoading, bool cardInfoIsLoading, bool transactionsIsLoading)
    {
        // Sets loading on the carousel, card info and transactions headline independently. A true
        // flag also moves that element to Loading, while false only clears IsLoading and leaves
        // its state. Transaction loading adds placeholders; otherwise they are stopped. For
        // example, Update(false, true, false) puts only the balance box into Loading.
        MainThread.BeginInvokeOnMainThread(
            () =>
            {
                // On Android any loading flag releases the fixed header height.
                if (DeviceInfo.Platform == DevicePlatform.Android && (cardsIsLoading || cardInfoIsLoading || transactionsIsLoading))
                {
                    ((CardsHeader)ListBody.Header).HeightRequest = -1;
                }

                CardCarouselElement.IsLoading = cardsIsLoading;
                if (cardsIsLoading)
                {
                    CardCarouselElement.UpdateState("Loading");
                }

                CardInfoElement.IsLoading  = cardInfoIsLoading;
                if (cardInfoIsLoading)
                {
                    CardInfoElement.UpdateState("Loading");
                }

                TransactionsHeadlineElement.IsLoading = transactionsIsLoading;
                if (transactionsIsLoading)
                {
                    TransactionsHeadlineElement.UpdateState("Loading");
                    TransactionsHeadlineElement.Show();
                    DisplayPlaceholders();
                }
                else
                {
                    StopPlaceholders();
                }

                // Brings the page back from Empty, so reloading after a no-cards result shows the
                // loading layout.
                if (OwnContext.CurrentState != "Success")
                {
                    OwnContext.CurrentState = "Success";
                }
            }
        );
    }

    #endregion

    #region Getter

    /// <summary>
    /// Counts every row, including placeholder, empty and pending-authorization rows when they are
    /// present.
    /// </summary>
    public int GetCurrentTransactionsNumber()
    {
        return OwnContext.TransactionItems.Count;
    }

    /// <summary>
    /// Shows the header skeleton and hides the transactions headline and card info box, releasing
    /// the iOS header to auto height, then returns a new list with the current rows.
    /// Update(transactions) reverses these header changes. Unlike the Update methods, this touches
    /// views directly instead of queuing on the main thread.
    /// </summary>
    public List<TransactionElement> GetCurrentTransactions()
    {
        CardsHeaderControl.BoxViewSkeleton.IsVisible = true;
        CardsHeaderControl.TransactionsHeadlineControl.IsVisible = false;
        CardsHeaderControl.CardInfoBoxControl.IsVisible = false;
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            ((CardsHeader)ListBody.Header).HeightRequest = -1;
        }
        ListBody.InvalidateMeasure();

        return OwnContext.TransactionItems.ToList();
    }

    /// <summary>
    /// Reports the last state set on the transactions headline, such as Loading, Success or Error.
    /// </summary>
    public string GetCurrentTransactionState()
    {
        return TransactionsHeadlineElement.CurrentState;
    }
    #endregion

    #region PendingAuthCard

    /// <summary>
    /// Each flag clears loading and runs the dispose command for one group: the card headlines and
    /// carousel, the card info box, or the transactions headline together with its placeholder
    /// rows. The null check on CardCarouselElement lets this run before InitializeCarousel.
    /// </summary>
    public void DestroyPlaceholder(bool cards, bool cardInfo, bool transactions)
    {
        MainThread.BeginInvokeOnMainThread(
            () =>
            {
                if (cards)
                {
                    FuelCardHeadlineElement.IsLoading = false;
                    FuelCardHeadlineElement.DisposeCommand?.Execute(null);

                    if (CardCarouselElement != null)
                    {
                        CardCarouselElement.IsLoading = false;
                        CardCarouselElement.DisposeCommand?.Execute(null);
                    }

                    EmptyCardsHeadlineElement.IsLoading = false;
                    EmptyCardsHeadlineElement.DisposeCommand?.Execute(null);
                }

                if (cardInfo)
                {
                    CardInfoElement.IsLoading = false;
                    CardInfoElement.DisposeCommand?.Execute(null);
                }

                if (transactions)
                {
                    TransactionsHeadlineElement.IsLoading = false;
                    TransactionsHeadlineElement.DisposeCommand?.Execute(null);
                    KillPlaceholders();
                }
            });
    }

    #endregion

    #region Carousel

    public DisplayFuelCard GetSelectedCardFromCarousel()
    {
        // Null while no carousel has been built.
        return CardCarouselElement?.CardSelected;
    }

    #endregion

    #region Public method

    public void SetEnableScrollAnimation(bool enableScrollAnimation)
    {
        // On Android, enabling releases the header to auto height, waits 200 ms, records how far
        // the measured height is from 487, and pins the header to the measured value; e.g. a
        // measured 420 gives a delta of 67. The flag turns on only after that delay, and the task
        // is not awaited, so this method returns first. Disabling, or any call on other platforms,
        // just sets the flag.
        if (DeviceInfo.Platform == DevicePlatform.Android & enableScrollAnimation)
        {
            ((CardsHeader)ListBody.Header).HeightRequest = -1;

            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // The delay gives the auto-sized header time to lay out before GetHeaderHeight
                // reads it.
                await Task.Delay(200);

                var currentHeaderHeight = GetHeaderHeight();
                _deltaHeaderHeightOnAndroid = InitialHeaderHeightOnAndroid - currentHeaderHeight;
                _enableScrollAnimation = true;

                ((CardsHeader)ListBody.Header).HeightRequest = currentHeaderHeight;
            });
        }
        else
        {
            _enableScrollAnimation = enableScrollAnimation;
        }
    }

    #endregion
}
