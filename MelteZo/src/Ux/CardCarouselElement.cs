/*
 * Holds the bindable state of a fuel-card carousel: the list of cards, the selected index and
 * card, and six callbacks for user actions. Configure stores the callbacks through private setters
 * that raise a change notification only when a delegate actually differs. Initialize puts the
 * element into the "Loading" state and empties the list. Update then refills the list and selects
 * the card whose Id matches, falling back to index 0. Dispose clears the loading flag, runs the
 * inherited DisposeCommand if one is set, and sets Cards to null, after which Update adds nothing
 * and only resets SelectedIndex to 0.
 */
using System.Collections.ObjectModel;
using MelteZo.Model.Core;
using NGettext;
using System.Collections.Generic;
using MelteZo.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MelteZo.Ux;

public class CardCarouselElement : StateSquidElement, LocalizableElement, IDisposable
{
    /// <summary>
    /// Callback fields filled by Configure; the public properties over them have private setters,
    /// so Configure is the only outside way to set them.
    /// </summary>
    private Action<DisplayFuelCard, bool> actOnOpenCardActionSheet;
    private Action<DisplayFuelCard, int> actOnCardChanged;
    private Func<DisplayFuelCard, Task> actOnPinRequestAuthorization;
    private Action actOnCarouselUserInteractionDetected;
    private Func<DisplayFuelCard, Task> actOnSupportContactButtonTapped;
    private Func<DisplayFuelCard, Task<bool>> actOnNewAuthorizationRequestButtonTapped;
    private int selectedIndex;
    private ObservableCollection<DisplayFuelCard> cards;
    private DisplayFuelCard cardSelected;

    public Action<DisplayFuelCard, bool> ActOnOpenCardActionSheet
    {
        get => actOnOpenCardActionSheet;
        private set
        {
            // Delegate Equals compares target and method, so configuring again with an equal
            // delegate raises no notification.
            if (Equals(actOnOpenCardActionSheet, value)) return;
            actOnOpenCardActionSheet = value;
            OnPropertyChanged();
        }
    }
    public Action<DisplayFuelCard, int> ActOnCardChanged
    {
        get => actOnCardChanged;
        private set
        {
            if (Equals(actOnCardChanged, value)) return;
            actOnCardChanged = value;
            OnPropertyChanged();
        }
    }
    public Func<DisplayFuelCard, Task> ActOnPinRequestAuthorization
    {
        get => actOnPinRequestAuthorization;
        private set
        {
            if (Equals(actOnPinRequestAuthorization, value)) return;
            actOnPinRequestAuthorization = value;
            OnPropertyChanged();
        }
    }
    public Action ActOnCarouselUserInteractionDetected
    {
        get => actOnCarouselUserInteractionDetected;
        private set
        {
            if (Equals(actOnCarouselUserInteractionDetected, value)) return;
            actOnCarouselUserInteractionDetected = value;
            OnPropertyChanged();
        }
    }
    public Func<DisplayFuelCard, Task> ActOnSupportContactButtonTapped
    {
        get => actOnSupportContactButtonTapped;
        private set
        {
            if (Equals(actOnSupportContactButtonTapped, value)) return;
            actOnSupportContactButtonTapped = value;
            OnPropertyChanged();
        }
    }
    public Func<DisplayFuelCard, Task<bool>> ActOnNewAuthorizationRequestButtonTapped
    {
        get => actOnNewAuthorizationRequestButtonTapped;
        private set
        {
            if (Equals(actOnNewAuthorizationRequestButtonTapped, value)) return;
            actOnNewAuthorizationRequestButtonTapped = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Update assigns this after refilling Cards; the setter itself does no range check against the
    /// number of cards.
    /// </summary>
    public int SelectedIndex
    {
        get => selectedIndex;
        set
        {
            if (selectedIndex == value) return;
            selectedIndex = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Only replacing the whole collection notifies here; adds and clears are reported by the
    /// ObservableCollection itself.
    /// </summary>
    public ObservableCollection<DisplayFuelCard> Cards
    {
        get => cards;
        set
        {
            if (Equals(cards, value)) return;
            cards = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Update never touches this, so it can differ from the card at SelectedIndex unless the caller
    /// keeps them in step.
    /// </summary>
    public DisplayFuelCard CardSelected
    {
        get => cardSelected;
        set
        {
            if (Equals(cardSelected, value)) return;
            cardSelected = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Starting with an empty collection lets Initialize and Update add and clear without first
    /// creating a list.
    /// </summary>
    public CardCarouselElement()
    {
        Cards = new ObservableCollection<DisplayFuelCard>();
    }

    /// <summary>
    /// Performs no work; the element has no translatable text of its own.
    /// </summary>
    public void ApplyLocalization(ICatalog catalog) { }
    public void Configure(Action<DisplayFuelCard, bool> actOnOpenCardActionSheet, Action<DisplayFuelCard, int> actOnCardChanged, Action actOnCarouselUserInteractionDetected, Func<DisplayFuelCard, Task> actOnSupportContactButtonTapped, Func<DisplayFuelCard, Task<bool>> actOnNewAuthorizationRequestButtonTapped, Func<DisplayFuelCard, Task> actOnPinRequestAuthorization)
    {
        ActOnOpenCardActionSheet = actOnOpenCardActionSheet;
        ActOnCardChanged = actOnCardChanged;
        ActOnCarouselUserInteractionDetected = actOnCarouselUserInteractionDetected;
        ActOnSupportContactButtonTapped = actOnSupportContactButtonTapped;
        ActOnNewAuthorizationRequestButtonTapped = actOnNewAuthorizationRequestButtonTapped;
        ActOnPinRequestAuthorization = actOnPinRequestAuthorization;
    }

    /// <summary>
    /// Clears the cards so the previous list is not shown while loading.
    /// </summary>
    public void Initialize()
    {
        IsLoading = true;
        CurrentState = "Loading";
        Cards?.Clear();
    }
    public void UpdateState(string state) => CurrentState = state;
    public void Update(bool isLoading, string state)
    {
        IsLoading = isLoading;
        CurrentState = state;
    }
    /// <summary>
    /// Example: cards A, B, C with selectedFuelCardId "B" gives index 1; a null or unmatched id
    /// gives 0. If cards is null, the list is emptied and the method returns before SelectedIndex
    /// changes, so the previous index stays.
    /// </summary>
    public void Update(IEnumerable<DisplayFuelCard> cards, string selectedFuelCardId)
    {
        Cards?.Clear();

        if (cards is null) return;

        foreach (DisplayFuelCard card in cards)
            Cards?.Add(card);
        // This local shadows the field on purpose, so the value reaches the property only once at
        // the end and raises a single notification.
        var selectedIndex = 0;
        if (Cards is not null)
        {
            var displayFuelCard = selectedFuelCardId is null
                ? null
                : Cards.FirstOrDefault(c => c.Id == selectedFuelCardId);
            if (displayFuelCard is not null)
            {
                var index = Cards.IndexOf(displayFuelCard);
                // A -1 from IndexOf falls back to the first card.
                selectedIndex = index != -1 ? index : 0;
            }
        }
        SelectedIndex = selectedIndex;
    }
    
    public void Dispose()
    {
        IsLoading = false;
        DisposeCommand?.Execute(null);
        // After this, the null-conditional calls in Initialize and Update skip the list instead of
        // throwing.
        Cards = null;
    }
}
