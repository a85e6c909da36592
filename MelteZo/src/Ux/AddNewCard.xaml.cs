using System.ComponentModel;
using NGettext;
using MelteZo.Extension;
using MelteZo.Model.Core;
using MelteZo.Service.Core;

#if ANDROID
using Android.OS;
using Android.Views.InputMethods;
using Android.Content;
using Microsoft.Maui.ApplicationModel;
#endif

namespace MelteZo.Ux;

public partial class AddNewCard : PushablePage, LocalizableElement, PopupContainer
{
    private Action _actOnBack;
    private Func<string, Task> _actOnSubmit;
    private string _cardNumberErrorDescription;
    private Messenger _messenger;
    private bool _isPageClosing;

    private Action ActOnBack
    {
        get => _actOnBack;
        set
        {
            if (Equals(_actOnBack, value)) return;
            _actOnBack = value;
            OnPropertyChanged(nameof(ActOnBack));
        }
    }

    private Func<string, Task> ActOnSubmit
    {
        get => _actOnSubmit;
        set
        {
            if (Equals(_actOnSubmit, value)) return;
            _actOnSubmit = value;
            OnPropertyChanged(nameof(ActOnSubmit));
        }
    }
    
    private string CardNumberErrorDescription
    {
        get => _cardNumberErrorDescription;
        set
        {
            if (string.Equals(_cardNumberErrorDescription, value, StringComparison.Ordinal))
                return;

            _cardNumberErrorDescription = value;
            OnPropertyChanged(nameof(CardNumberErrorDescription));
        }
    }
    
    private Messenger Messenger
    {
        get => _messenger;
        set
        {
            if (Equals(_messenger, value)) return;
            _messenger = value;
            OnPropertyChanged(nameof(Messenger));
        }
    }
    
    public AddNewCard()
    {
        InitializeComponent();
    }

    // General
    public void Initialize()
    {
        LinkCardButton.IsEnabled = false;

        CardNumber.Text = null;
        CardNumber.SetError(false);
        CardNumber.Initialize(false, false, hasKeyboardDoneButton: true);
    }

    public void Configure(Messenger messenger, KeyboardListener keyboardListener, StatusBarInfo statusBarInfo, SafeAreaInsetsInfo safeAreaInsetsInfo, Action actOnBack, Func<string, Task> actOnSubmit)
    {
        Messenger = messenger;
        
        ActOnBack = actOnBack;
        ActOnSubmit = actOnSubmit;
        
        LinkCardButton.Configure(keyboardListener, safeAreaInsetsInfo, statusBarInfo, buttonTapped: HandleSaveCardButtonTapped);
    }

    // Elements
    public AbsoluteLayout Container => RootContainer;
    
    public void ApplyLocalization(ICatalog catalog)
    {
        PageTitle.Text = catalog.GetString("Aggiungi nuova carta");
        Title.Text = catalog.GetString("Inserisci il numero della Carta NORVAREN");
        LinkCardButton.ButtonText = catalog.GetString("Collega carta").ToUpper();
        CardNumber.Placeholder = catalog.GetString("Numero carta");
        CardNumberErrorDescription = catalog.GetString("Il numero della carta non è corretto");
    }
    
    //Lifecycle
    public override void OnPushed()
    {
        LinkCardButton.OnAppearing();
    }

    public override void OnPopped()
    {
        CardNumber.SetError(false);
        LinkCardButton.OnDisappearing();
        
        _isPageClosing = true;
        CardNumber?.Unfocus();
        CloseKeyboard();
    }
    
    private (bool isValid, string errorDescription) ValidateCardNumber()
    {
        var isValid = CardNumber.Text.IsValidCardNumber();
        var errorMessage = CardNumberErrorDescription;
        
        return (isValid, errorMessage);
    }
    
    private void CloseKeyboard()
    {
#if ANDROID
        var activity = Platform.CurrentActivity;
        if (activity == null)
            return;
        
        var inputMethodManager = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
        var token = activity.Window?.DecorView?.WindowToken;
        
        if (token == null || inputMethodManager == null)
            return;
        
        inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
#endif
    }
    
    // General
    private void HandleCardNumberFocused(object sender, FocusEventArgs e)
    {
        if (_isPageClosing)
            return;
        
        if (e.IsFocused)
        {
            CardNumber.SetError(false);
        }
        else
        {
            var (isValid, errorDescription) = ValidateCardNumber();
            
            CardNumber.SetError(!isValid);

            if (!isValid)
            {
                Messenger?.PresentSnackbar(errorDescription);
            }
        }
    }
    
    private void HandleInputTextChanged(object sender, TextChangedEventArgs e)
    {
        var (isValid, _) = ValidateCardNumber();

        if (isValid)
        {
            Messenger?.KillSnackbar();
        }

        LinkCardButton.IsEnabled = isValid;
    }
    
    private void HandleCardNumberEntryIconTapped()
    {
        DisplayAlert("Not implemented!", string.Empty, "OK");
    }
    
    // UI Actions
    private void NavigationBackIconTapped(object sender, EventArgs e)
    {
        ActOnBack?.Invoke();
    }
    
    private async Task HandleSaveCardButtonTapped()
    {
        if (ActOnSubmit == null)
            return;
        
        var cardNumber = CardNumber.Text;

        if (cardNumber == null)
            return;
        
        await ActOnSubmit.Invoke(cardNumber);
    }
}
