using CommunityToolkit.Maui.Layouts;
using MelteZo.Model;
using MelteZo.Model.Core;
using NGettext;
using PanCardView;
using PanCardView.EventArgs;
using PanCardView.Processors;
using Console = System.Console;

namespace MelteZo.Ux;

/// <summary>
/// The carousel control
/// </summary>
public partial class CardCarousel : StackLayout, LocalizableElement, IDisposable
{
    private CardCoverFlow? _cardsCoverFlow;

    /// <summary>
    /// Cards coverflow control
    /// </summary>
    private CardCoverFlow? CardsCoverFlow
    {
        get => _cardsCoverFlow;
        set
        {
            // The property change is only raised when a different instance is set.
            if (Equals(_cardsCoverFlow, value))
            {
                return;
            }

            _cardsCoverFlow = value;
            OnPropertyChanged();
        }
    }

    private ICatalog? _catalog;

    private Action<bool>? _actOnLayoutChanged;

    /// <summary>
    /// Action to perform on Frame Width Changed
    /// </summary>
    private Action<bool>? ActOnLayoutChanged
    {
        get => _actOnLayoutChanged;
        set
        {
            if (Equals(_actOnLayoutChanged, value))
            {
                return;
            }

            _actOnLayoutChanged = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Constructor of the Carousel Control
    /// </summary>
    public CardCarousel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Applies the translations to the Control
    /// </summary>
    /// <param name="catalog">translations catalog</param>
    public void ApplyLocalization(ICatalog catalog)
    {
        ErrorRetryBox.ApplyLocalization(catalog);
    }

    /// <summary>
    /// Configures the Control
    /// </summary>
    /// <param name="cardCarouselElement">Carousel Cards and events data</param>
    /// <param name="actOnRetry">Retry event</param>
    /// <param name="catalog">translations catalog</param>
    /// <param name="actOnLayoutChanged">Action to perform on layout changed</param>
    public void Configure(
        CardCarouselElement cardCarouselElement,
        Func<Task> actOnRetry,
        Action<bool> actOnLayoutChanged,
        ICatalog catalog)
    {
        ActOnLayoutChanged = actOnLayoutChanged;
        _catalog = catalog;
        // The BindingContext supplies CurrentState for the state container and the host callbacks
        // used by the event handlers.
        BindingContext = cardCarouselElement;
        Opacity = 1;
        // Side cards are drawn at 0.25 opacity and 0.85 scale relative to the centred card.
        var processor = new CoverFlowProcessor()
        {
            OpacityFactor = 0.25,
            ScaleFactor = 0.85,
        };
        CardsCoverFlow = new CardCoverFlow(processor, catalog);

        CardsCoverFlow.ItemSwiped += HandleItemSwiped;
        CardsCoverFlow.UserInteracted += CardsCoverFlow_UserInteracted;
        CardsCoverFlow.ItemAppearing += CardsCoverFlow_ItemAppearing;
        CardsCoverFlow.ItemDisappearing += CardsCoverFlow_ItemDisappearing;
        CardsCoverFlow.ItemAppeared += CardsCoverFlow_ItemAppeared;
        // Inserted at index 0 so the carousel sits ahead of any other children of the Success
        // state container. The same instance is removed in Dispose, so Configure must not run
        // twice without a Dispose in between, or a second carousel and a second set of handlers
        // would be added.
        Container.Children.Insert(0, CardsCoverFlow);

        ErrorRetryBox.Configure(actOnRetry);
    }

    /// <summary>
    /// Action to perform when card control action icon is tapped
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HandleActionableIconTapped(object sender, EventArgs e)
    {
        //Get current selected card
        var displayFuelCard = CardsCoverFlow?.SelectedItem as DisplayFuelCard;
        // Without a selected fuel card the action menu is not requested. This also covers the time
        // before Configure and after Dispose, when CardsCoverFlow is null.
        if (displayFuelCard == null)
        {
            return;
        }

        // Host callbacks are read from the BindingContext at call time. After Dispose clears it,
        // late events do nothing instead of reaching the host.
        if (BindingContext is CardCarouselElement cardCarouselElement &&
            cardCarouselElement.ActOnOpenCardActionSheet != null)
        {
            cardCarouselElement.ActOnOpenCardActionSheet(displayFuelCard,
                displayFuelCard.IsBlocked);
        }
    }

    /// <summary>
    /// Action to perfom when on item swiped
    /// </summary>
    /// <param name="view">CardsView</param>
    /// <param name="args">Item Swiped args</param>
    private static void HandleItemSwiped(CardsView view, ItemSwipedEventArgs args)
    {
        Console.WriteLine("#####[HandleItemSwiped]#####");
    }

    /// <summary>
    /// Action to perfom when an item is disappearing
    /// </summary>
    /// <param name="view">CardsView</param>
    /// <param name="args">Item Disappearing args</param>
    private static void CardsCoverFlow_ItemDisappearing(CardsView view, ItemDisappearingEventArgs args)
    {
        Console.WriteLine("#####[Item_Disappearing]#####");
    }

    /// <summary>
    /// Action to perfom when an item is appearing
    /// </summary>
    /// <param name="view">CardsView</param>
    /// <param name="args">Item Appearing args</param>
    private static void CardsCoverFlow_ItemAppearing(CardsView view, ItemAppearingEventArgs args)
    {
        Console.WriteLine("#####[Item_Appearing]#####");
    }

    /// <summary>
    /// Action to perfom when an item appeared
    /// </summary>
    /// <param name="view">CardsView</param>
    /// <param name="args">Item Appeared args</param>
    private void CardsCoverFlow_ItemAppeared(CardsView view, ItemAppearedEventArgs args)
    {
        Console.WriteLine("#####[Item_Appeared]#####");

        // Items that are not DisplayFuelCard are ignored, so the host is only told about fuel
        // cards.
        if (args.Item is not DisplayFuelCard fuelCard)
        {
            return;
        }

        switch (fuelCard.Status)
        {
            case FuelCardStatus.Unknown:
            case FuelCardStatus.Active:
            case FuelCardStatus.Inactive:
            case FuelCardStatus.TemporallyBlocked:
            case FuelCardStatus.InShipping:
            case FuelCardStatus.Blocked:
            case FuelCardStatus.Cancelled:
            case FuelCardStatus.PendingEmision:
            case FuelCardStatus.Full:
                if (BindingContext is CardCarouselElement cardCarouselElement &&
                    cardCarouselElement.ActOnCardChanged != null)
                {
                    // The index comes from the carousel's appeared event, so the host receives the
                    // card and its position in the item source.
                    cardCarouselElement.ActOnCardChanged(fuelCard, args.Index);
                }
                ShowPendingAuthorizationButtons(fuelCard);
                break;
            default:
                // Any status not listed above throws. Adding a member to FuelCardStatus without
                // adding it here will crash when such a card appears.
                throw new ArgumentOutOfRangeException();
        }

    }

    /// <summary>
    /// Below a card awaiting authorization, the buttons that send a new authorization request and
    /// contact support; below any other card, nothing. Tells the host whether they were added.
    /// </summary>
    /// <param name="fuelCard">The card shown</param>
    private void ShowPendingAuthorizationButtons(DisplayFuelCard fuelCard)
    {
        while (Container.Children.Count > 1)
        {
            Container.Children.RemoveAt(1);
        }

        if (fuelCard.IsPendingAuthorization && BindingContext is CardCarouselElement cardCarouselElement)
        {
            var newAuthorizationRequestButton = new NewAuthorizationRequestButton();
            newAuthorizationRequestButton.Configure(() => cardCarouselElement.ActOnNewAuthorizationRequestButtonTapped(fuelCard));
            newAuthorizationRequestButton.ApplyLocalization(_catalog!);
            var contactSupportButton = new ContactSupportButton();
            contactSupportButton.Configure(() => cardCarouselElement.ActOnSupportContactButtonTapped(fuelCard));
            contactSupportButton.ApplyLocalization(_catalog!);
            Container.Children.Add(newAuthorizationRequestButton);
            Container.Children.Add(contactSupportButton);
        }

        ActOnLayoutChanged?.Invoke(fuelCard.IsPendingAuthorization);
    }

    /// <summary>
    /// Action to perform when carousel had interaction
    /// </summary>
    /// <param name="view">CardsView</param>
    /// <param name="args">User Interacted args</param>
    private void CardsCoverFlow_UserInteracted(CardsView view, UserInteractedEventArgs args)
    {
        Console.WriteLine("#####[User_Interacted]#####");

        if (BindingContext is not CardCarouselElement cardCarouselElement ||
            cardCarouselElement.ActOnCarouselUserInteractionDetected is null)
        {
            return;
        }

        cardCarouselElement.ActOnCarouselUserInteractionDetected.Invoke();
    }

    /// <summary>
    /// Dispose cardcarousel object
    /// </summary>
    public void Dispose()
    {
        // Returns early when Configure never ran or Dispose already ran, so calling Dispose twice
        // is harmless.
        if (CardsCoverFlow == null)
        {
            return;
        }

        // Hidden first so the control does not show a half-torn-down carousel. Configure restores
        // the opacity to 1.
        Opacity = 0;
        // Every handler attached in Configure is detached here. Otherwise the carousel would keep
        // this control alive and keep calling into it.
        CardsCoverFlow.ItemSwiped -= HandleItemSwiped;
        CardsCoverFlow.UserInteracted -= CardsCoverFlow_UserInteracted;
        CardsCoverFlow.ItemAppearing -= CardsCoverFlow_ItemAppearing;
        CardsCoverFlow.ItemDisappearing -= CardsCoverFlow_ItemDisappearing;
        CardsCoverFlow.ItemAppeared -= CardsCoverFlow_ItemAppeared;
        Container.Children.Remove(CardsCoverFlow);
        CardsCoverFlow = null;

        // Cleared last, after the handlers are gone, so no handler sees a null context partway
        // through teardown.
        BindingContext = null;
    }
}
