/*
 * Base class for section headings. It holds a title, an optional link text, visibility, background
 * colour, margin and one tap callback. Subclasses set the texts in their constructors and in
 * ApplyLocalization. The Initialize overloads set the layout and make the heading visible, one
 * with a fixed "Loading" state and one with the caller's state. Each setter raises a change only
 * when the value differs.
 */
using MelteZo.Model.Core;
using NGettext;
using System;

namespace MelteZo.Ux;

public abstract class SectionHeadlineElement : StateSquidElement, LocalizableElement
{
    private string title;
    private string linkTitle;
    private bool isVisible;
    private bool hasLink;
    private Microsoft.Maui.Graphics.Color backgroundColor;
    private Microsoft.Maui.Thickness margin;
    private Action actOnAddFuelCardBoxTapped;

    public string Title
    {
        get => title;
        set
        {
            // Ordinal comparison, so a change in letter case alone still counts as a new title.
            if (string.Equals(title, value, StringComparison.Ordinal)) return;
            title = value;
            OnPropertyChanged();
        }
    }

    public string LinkTitle
    {
        get => linkTitle;
        set
        {
            if (string.Equals(linkTitle, value, StringComparison.Ordinal)) return;
            linkTitle = value;
            OnPropertyChanged();
        }
    }

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (this.isVisible == value) return;
            this.isVisible = value;
            OnPropertyChanged();
        }
    }

    public bool HasLink
    {
        get => hasLink;
        set
        {
            if (this.hasLink == value) return;
            this.hasLink = value;
            OnPropertyChanged();
        }
    }

    public Microsoft.Maui.Graphics.Color BackgroundColor
    {
        get => backgroundColor;
        set
        {
            if (Equals(backgroundColor, value)) return;
            backgroundColor = value;
            OnPropertyChanged();
        }
    }

    public Microsoft.Maui.Thickness Margin
    {
        get => margin;
        set
        {
            // Thickness compares by value, so assigning an equal margin raises no notification.
            if (this.margin == value) return;
            this.margin = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Private setter: Configure is the only way to set the tap callback from outside.
    /// </summary>
    public Action ActOnAddFuelCardBoxTapped
    {
        get => actOnAddFuelCardBoxTapped;
        private set
        {
            if (Equals(actOnAddFuelCardBoxTapped, value)) return;
            actOnAddFuelCardBoxTapped = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Does nothing by default; subclasses override it to fetch translated texts.
    /// </summary>
    public virtual void ApplyLocalization(ICatalog catalog) { }

    public void Configure(Action actOnAddFuelCardBoxTapped)
    {
        ActOnAddFuelCardBoxTapped = actOnAddFuelCardBoxTapped;
    }

    /// <summary>
    /// Both overloads force IsVisible to true, undoing any earlier Hide.
    /// </summary>
    public void Initialize(bool hasLink, Microsoft.Maui.Thickness margin, Microsoft.Maui.Graphics.Color backgroundColor)
    {
        HasLink = hasLink;
        Margin = margin;
        BackgroundColor = backgroundColor;
        IsVisible = true;
        IsLoading = true;
        CurrentState = "Loading";
    }
    public void Initialize(string state, bool isLoading, bool hasLink, Microsoft.Maui.Thickness margin, Microsoft.Maui.Graphics.Color backgroundColor)
    {
        HasLink = hasLink;
        Margin = margin;
        BackgroundColor = backgroundColor;
        IsVisible = true;
        IsLoading = isLoading;
        CurrentState = state;
    }
    public void UpdateState(string state) => CurrentState = state;
    /// <summary>
    /// Leaves visibility and CurrentState untouched; only the link flag and the loading flag
    /// change.
    /// </summary>
    public void Update(bool hasLink, bool isLoading)
    {
        HasLink = hasLink;
        IsLoading = isLoading;
    }
    /// <summary>
    /// Show and Hide change only visibility; loading state and texts stay as they were.
    /// </summary>
    public void Show()
    {
        this.IsVisible = true;
    }
    public void Hide()
    {
        this.IsVisible = false;
    }
}
