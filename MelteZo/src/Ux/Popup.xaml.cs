/*
 * A MAUI popup view that places itself inside a caller-supplied AbsoluteLayout. Configure stores
 * the four callbacks that the button, close and link handlers later invoke. Initialize fills in
 * the text, the icon and the link, lays out the buttons, and records the container. Show and Hide
 * need that container and do nothing to it while it is still null, so Initialize must run first.
 * The UpdateStyle overloads only recolour the two buttons and the separator.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelteZo.Ux;

public partial class Popup : AbsoluteLayout
{
    private Action _actOnCancelButton;
    private Action _actOnDoneButton;
    private Action _actOnClosePopup;
    private Action _actOnLinkTapped;
    private AbsoluteLayout _container;

    public Popup()
	{
		InitializeComponent();
	}

    private Action ActOnCancelButton { get => _actOnCancelButton; set => SetField(ref _actOnCancelButton, value); }
    private Action ActOnDoneButton { get => _actOnDoneButton; set => SetField(ref _actOnDoneButton, value); }
    private Action ActOnClosePopup { get => _actOnClosePopup; set => SetField(ref _actOnClosePopup, value); }
    private Action ActOnLinkTapped { get => _actOnLinkTapped; set => SetField(ref _actOnLinkTapped, value); }

    private AbsoluteLayout Container { get => _container; set => SetField(ref _container, value); }

    /// <summary>
    /// Assigns the value and raises the change notification under the calling property's name, but
    /// only when the value differs according to Equals.
    /// </summary>
    private void SetField<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (Equals(storage, value))
            return;
        storage = value;
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Any callback may be null; its handler then ignores the event.
    /// </summary>
    public void Configure(Action actOnCancelButton, Action actOnDoneButton, Action actOnClosePopup, Action actOnLinkTapped)
    {
        ActOnCancelButton = actOnCancelButton;
        ActOnDoneButton = actOnDoneButton;
        ActOnClosePopup = actOnClosePopup;
        ActOnLinkTapped = actOnLinkTapped;
    }

    public void Initialize(AbsoluteLayout container, string title, string text, bool hasLink, bool isExternalLink, string linkText, bool hasIcon, string iconSource, double iconSize, bool hasCancelButton, string cancelButtonText, bool hasDoneButton, string doneButtonText, bool isClosable)
    {
        Container = container;
        Title.Text = title;
        Description.HtmlText = text;
        DoneButton.Text = doneButtonText;
        CancelButton.Text = cancelButtonText;
        CloseIcon.IsVisible = isClosable;
        Icon.IsVisible = hasIcon;
        // A visible link row takes the space under the description, so the bottom margin shrinks
        // from 36 to 16.
        Description.Margin = hasLink ? new(27, 0, 27, 16) : new(27, 0, 27, 36);
        LinkContainer.IsVisible = hasLink;
        LinkIcon.IsVisible = isExternalLink;
        LinkText.Text = linkText;
        // The size and source are set only for a visible icon, so a hidden icon keeps the values
        // from any earlier call.
        if (hasIcon)
        {
            Icon.WidthRequest = Icon.HeightRequest = iconSize;
            Icon.Source = ImageSource.FromFile(iconSource);
        }
        // With both buttons, Cancel is placed at x 0 and Done at x 1, each with width .5. A single
        // button gets bounds (0, 0, 1, 1). The bounds of a button that is not shown are left as
        // they were, and visibility below hides it.
        if (hasCancelButton && hasDoneButton)
        {
            AbsoluteLayout.SetLayoutBounds(CancelButton, new(0, 0, .5, 1));
            AbsoluteLayout.SetLayoutBounds(DoneButton, new(1, 0, .5, 1));
        }
        else if (hasCancelButton)
            AbsoluteLayout.SetLayoutBounds(CancelButton, new(0, 0, 1, 1));
        else if (hasDoneButton)
            AbsoluteLayout.SetLayoutBounds(DoneButton, new(0, 0, 1, 1));
        ButtonSeparator.IsVisible = hasCancelButton && hasDoneButton;
        CancelButton.IsVisible = hasCancelButton;
        DoneButton.IsVisible = hasDoneButton;
    }

    /// <summary>
    /// One colour serves as the Cancel text, the Done background and the separator.
    /// </summary>
    public void UpdateStyle(Color popupButtonColor)
    {
        CancelButton.TextColor = popupButtonColor;
        DoneButton.BackgroundColor= popupButtonColor;
        ButtonSeparator.Color = popupButtonColor;
    }

    public void UpdateStyle(Color cancelButtonColor, Color doneButtonColor, Color separatorColor)
    {
        CancelButton.TextColor = cancelButtonColor;
        DoneButton.BackgroundColor = doneButtonColor;
        ButtonSeparator.Color = separatorColor;
    }

    public void UpdateStyle(Color cancelButtonTextColor,Color cancelButtonBackgroundColor, Color doneButtonTextColor, Color doneButtonBackgroundColor, Color separatorColor)
    {
        CancelButton.TextColor = cancelButtonTextColor;
        CancelButton.BackgroundColor = cancelButtonBackgroundColor;
        DoneButton.TextColor = doneButtonTextColor;
        DoneButton.BackgroundColor = doneButtonBackgroundColor;
        ButtonSeparator.Color = separatorColor;
    }

    public void Show()
    {
        // Starts fully transparent so the 250 ms fade runs from 0 to 1 after the view is added.
        this.Opacity = 0;
        Container?.Children.Add(this);
        this.FadeTo(1, 250);
    }

    public void Hide()
    {
        this.FadeTo(0, 250);
        Container?.Children.Remove(this);
    }



    private void HandleCancelButtonClicked(object sender, EventArgs e)
    {
        ActOnCancelButton?.Invoke();
    }

    private void HandleDoneButtonClicked(object sender, EventArgs e)
    {
        ActOnDoneButton?.Invoke();
    }

    private void HandleCloseTapped(object sender, EventArgs e)
    {
        ActOnClosePopup?.Invoke();
    }

    private void HandleLinkTapped(object sender, EventArgs e)
    {
        ActOnLinkTapped?.Invoke();
    }
}
