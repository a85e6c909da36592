/*
 * A MAUI popup overlay built on an AbsoluteLayout, whose named child elements are created by
 * InitializeComponent. Callers set the button callbacks and optional spacing through Configure.
 * They fill the text, icon, link and button visibility through Initialize, which also records the
 * host layout. Show then adds the popup to that host and fades it in, and Hide fades it out and
 * removes it. The click and tap handlers forward to the stored callbacks, and the UpdateStyle
 * overloads recolour the buttons.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MelteZo.Ux;
using MelteZo.Extension;
using Microsoft.Maui.Controls.Shapes;

namespace MelteZo.Ux;

public partial class Popup2 : AbsoluteLayout
{
    private Action _actOnCancelButton;
    private Action _actOnDoneButton;
    private Action _actOnClosePopup;
    private Action _actOnLinkTapped;
    private AbsoluteLayout _container;
    
	/// <summary>
	/// Spacing and line-height values that Configure applies only when an instance is passed; the
	/// defaults are a 47-unit horizontal button margin, 28 by 19 Done button padding and a 1.4 line
	/// height.
	/// </summary>
	public class VisualConfiguration
	{
		public VisualConfiguration()
		{
			ButtonsMargin = new Thickness(47, 0);
			DoneButtonPadding = new Thickness(28, 19);
			DescriptionLineHeight = 1.4;
		}
		
		public Thickness ButtonsMargin { get; set; }
		public Thickness DoneButtonPadding { get; set; }
		public double DescriptionLineHeight { get; set; }
	}

	private Action ActOnCancelButton
	{
		get => _actOnCancelButton;
		set
		{
			// Delegate equality compares target and method, so assigning the same callback again
			// skips the change notification.
			if (Equals(_actOnCancelButton, value)) return;
			_actOnCancelButton = value;
			OnPropertyChanged();
		}
	}

	private Action ActOnDoneButton
	{
		get => _actOnDoneButton;
		set
		{
			if (Equals(_actOnDoneButton, value)) return;
			_actOnDoneButton = value;
			OnPropertyChanged();
		}
	}

	private Action ActOnClosePopup
	{
		get => _actOnClosePopup;
		set
		{
			if (Equals(_actOnClosePopup, value)) return;
			_actOnClosePopup = value;
			OnPropertyChanged();
		}
	}

	private Action ActOnLinkTapped
	{
		get => _actOnLinkTapped;
		set
		{
			if (Equals(_actOnLinkTapped, value)) return;
			_actOnLinkTapped = value;
			OnPropertyChanged();
		}
	}

	private AbsoluteLayout Container
	{
		get => _container;
		set
		{
			if (Equals(_container, value)) return;
			_container = value;
			OnPropertyChanged();
		}
	}

    public Popup2()
    {
        InitializeComponent();
    }

	public void Configure(
		Action actOnCancelButton,
		Action actOnDoneButton,
		Action actOnClosePopup,
		Action actOnLinkTapped = null,
		VisualConfiguration visualConfiguration = null)
	{
		// Each call replaces every callback, so omitting the link callback clears any earlier one.
		ActOnCancelButton = actOnCancelButton;
		ActOnDoneButton = actOnDoneButton;
		ActOnClosePopup = actOnClosePopup;
		ActOnLinkTapped = actOnLinkTapped;

		// With no visual configuration, the layout values already on the elements are left
		// unchanged.
		if (visualConfiguration == null) return;
		
		ButtonsContainer.Margin = visualConfiguration.ButtonsMargin;
		DoneButton.Padding = visualConfiguration.DoneButtonPadding;
		Description.LineHeight = visualConfiguration.DescriptionLineHeight;
	}

	public void Initialize(
		AbsoluteLayout container,
		string title,
		string text,
		bool hasLink,
		bool isExternalLink,
		string linkText,
		bool hasIcon,
		string iconSource,
		double iconSize,
		bool hasCancelButton,
		string cancelButtonText,
		bool hasDoneButton,
		string doneButtonText,
		bool isClosable = false)
	{
		// Show and Hide use this host through null-conditional calls, so before Initialize they
		// change only opacity and never touch the visual tree.
		Container = container;
		
		Title.Text = title;
		Description.HtmlText = text;
		DoneButtonLabel.Text = doneButtonText;
		CancelButton.Text = cancelButtonText;

		CloseIcon.IsVisible = isClosable;
		Icon.IsVisible = hasIcon;
		// The bottom margin of 16 leaves room for the link row below, while 36 spaces the text
		// from the buttons when there is no link.
		Description.Margin = hasLink
			? new Thickness(27, 0, 27, 16)
			: new Thickness(27, 0, 27, 36);
		LinkContainer.IsVisible = hasLink;
		LinkIcon.IsVisible = isExternalLink;
		LinkText.Text = linkText;

		// Size and source are set only for a visible icon, so a hidden icon keeps whatever it had
		// before.
		if (hasIcon)
		{
			Icon.WidthRequest = Icon.HeightRequest = iconSize;
			Icon.Source = ImageSource.FromFile(iconSource);
		}

		CancelButton.IsVisible = hasCancelButton;
		DoneButton.IsVisible = hasDoneButton;
	}
	
	public void UpdateStyle(Color popupButtonColor)
	{
		CancelButton.TextColor = popupButtonColor;
		DoneButton.BackgroundColor = popupButtonColor;
	}

	public void UpdateStyle(Color canceButtonColor, Color doneButtonColor, Color separatorColor)
	{
		CancelButton.TextColor = canceButtonColor;
		DoneButton.BackgroundColor = doneButtonColor;
	}
	
	public void UpdateStyle(Color cancelButtonTextColor, Color cancelButtonBackgroundColor, Color doneButtonTextColor, Color doneButtonBackgroundColor, Color separatorColor)
	{
		CancelButton.TextColor = cancelButtonTextColor;
		CancelButton.BackgroundColor = cancelButtonBackgroundColor;
		// The Done text colour goes to the inner label, while its background goes to the button
		// itself.
		DoneButtonLabel.TextColor = doneButtonTextColor;
		DoneButton.BackgroundColor = doneButtonBackgroundColor;
	}

	public void Show()
	{
		// Opacity is set to zero before the popup is added so the 250 ms fade starts from
		// invisible; RaiseChild places it above its siblings.
		Opacity = 0;
		Container?.Children.Add(this);
		Container?.RaiseChild(this);
		this.FadeTo(1, 250);
	}

	public void Hide()
	{
		this.FadeTo(0, 250);
		Container?.Children.Remove(this);
	}

	/// <summary>
	/// Each handler runs its stored callback if one is set and otherwise does nothing.
	/// </summary>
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
