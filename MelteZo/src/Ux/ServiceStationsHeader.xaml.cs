/*
 * Shows a header that holds either a login button or the logged user's fuel card number and
 * credit, and passes taps on the card dropdown and the login button to async callbacks supplied
 * through Configure. Until Configure is called, dropdown taps do nothing and login taps only reset
 * the button. Initialize picks which area is visible, and Update fills in the card fields and
 * decides whether the dropdown responds. Two flags, _dropdownInteractionIsEnabled and
 * LoginPerformed, make the handlers ignore repeated taps while an awaited callback is still
 * running.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using System.Runtime.CompilerServices;

namespace MelteZo.Ux;

public partial class ServiceStationsHeader: LocalizableElement
{
    #region Private members -------------------------------------------
    /// <summary>
    /// Update sets this from whether the user has more than one card, and the tap handler clears it
    /// while the callback is awaited.
    /// </summary>
    bool _dropdownInteractionIsEnabled = true;
    #endregion

    #region Constructor -------------------------------------------
    public ServiceStationsHeader()
    {
        InitializeComponent();
    }
    #endregion

    #region Public methods -------------------------------------------
    /// <inheritdoc />
    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        // The localized label is uppercased with the rules of the current culture.
        LoginButton.Text = catalog.GetString("Accedi").ToUpper();
    }
    #endregion

    #region Bindable properties -------------------------------------------
    /// <summary>
    /// Set on the first login tap and cleared only through ChangeLoginButtonState(false). While it
    /// is true, further login taps return at once.
    /// </summary>
    bool _LoginPerformed;
    bool LoginPerformed
    {
        get => _LoginPerformed;
        set
        {
            if (_LoginPerformed == value)
                return;
            _LoginPerformed = value;
            OnPropertyChanged(nameof(LoginPerformed));
        }
    }

    Func<Task> _ActOnCardDropdownTapped;
    Func<Task> ActOnCardDropdownTapped
    {
        get => _ActOnCardDropdownTapped;
        set
        {
            // Delegates are equal when they have the same method and target, so assigning the same
            // callback again raises no change notification.
            if (Equals(_ActOnCardDropdownTapped, value))
                return;
            _ActOnCardDropdownTapped = value;
            OnPropertyChanged(nameof(ActOnCardDropdownTapped));
        }
    }

    Func<Task> _ActOnLoginButtonClicked;
    Func<Task> ActOnLoginButtonClicked
    {
        get => _ActOnLoginButtonClicked;
        set
        {
            if (Equals(_ActOnLoginButtonClicked, value))
                return;
            _ActOnLoginButtonClicked = value;
            OnPropertyChanged(nameof(ActOnLoginButtonClicked));
        }
    }
    #endregion

    #region Initialization methods -------------------------------------------
    /// <summary>
    /// Configures the provided actions for this component.
    /// </summary>
    /// <param name="actOnCardDropdownTapped">Action to be executed once card dropdown is clicked</param>
    /// <param name="actOnLoginButtonClicked">Action to be executed once login button is clicked</param>
    public void Configure(Func<Task> actOnCardDropdownTapped, Func<Task> actOnLoginButtonClicked)
    {
        ActOnCardDropdownTapped = actOnCardDropdownTapped;
        ActOnLoginButtonClicked = actOnLoginButtonClicked;
    }

    /// <summary>
    /// Method that initializes the header properties
    /// </summary>
    public void Initialize(bool isUserLogged)
    {
        LoginButton.IsVisible = !isUserLogged;
        LoggedUserCardInfo.IsVisible = isUserLogged;
    }

    /// <summary>
    /// Method that initializes the header properties
    /// </summary>
    public void Initialize(
        bool isUserLogged,
        DisplayFuelCard? card, 
        DisplayFuelCardBalance? cardBalance, 
        bool hasMoreThanOneCard)
    {
        LoginButton.IsVisible = !isUserLogged;
        // When isUserLogged is true and card is null, both the login button and the card area are
        // hidden. If card and balance are both non-null, Update then shows the card area whatever
        // isUserLogged is.
        LoggedUserCardInfo.IsVisible = isUserLogged && card != null;
        if(card != null) 
            Update(card, cardBalance, hasMoreThanOneCard);
    }

    /// <summary>
    /// Method that updates the header user data
    /// </summary>
    public void Update(
        DisplayFuelCard? card,
        DisplayFuelCardBalance? cardBalance,
        bool hasMoreThanOneCard)
    {
        // A missing balance hides the whole card area, even when the card itself is present.
        if (card == null || cardBalance == null)
        {
            LoggedUserCardInfo.IsVisible = false;
            return;
        }

        LoggedUserCardInfo.IsVisible = true;
        CardDropdownIcon.IsVisible = hasMoreThanOneCard;
        CardNumber.Text = card.ReducedCardNumber;
        CardCredit.Text = cardBalance.FormattedAvailableAmount;
        // With a single card, the dropdown icon is hidden and taps on it are ignored.
        _dropdownInteractionIsEnabled = hasMoreThanOneCard;
    }

    /// <summary>
    /// Changes login button state.
    /// </summary>
    /// <param name="isLoginPerformed">Login button state</param>
    public void ChangeLoginButtonState(bool isLoginPerformed)
    {
        LoginPerformed = isLoginPerformed;
        LoginButton.IsEnabled = !isLoginPerformed;
    }
    #endregion

    #region Action Handlers -------------------------------------------
    async void HandleCardDropdownTapped(object sender, EventArgs e)
    {
        // Nothing runs when no callback is configured or when the callback from an earlier tap has
        // not finished.
        if (ActOnCardDropdownTapped != null && _dropdownInteractionIsEnabled)
        {
            _dropdownInteractionIsEnabled = false;
            await ActOnCardDropdownTapped.Invoke();
            _dropdownInteractionIsEnabled = true;
        }
    }
    async void HandleLoginButtonClicked(object sender, System.EventArgs e)
    {
        if (LoginPerformed)
            return;

        LoginPerformed = true;

        // Without a callback, the login state is rolled back so that the button stays enabled and
        // can be tapped again.
        if (ActOnLoginButtonClicked != null)
        {
            // The button stays disabled after the callback finishes, until the owner calls
            // ChangeLoginButtonState(false).
            ChangeLoginButtonState(true);
            await ActOnLoginButtonClicked.Invoke();
        }
        else
            ChangeLoginButtonState(false);
    }
    #endregion
}
