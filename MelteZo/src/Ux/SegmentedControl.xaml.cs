/*
 * A two-option toggle built on a Border, where the Left label stands for true and the Right label
 * for false. Tapping the label that is not selected flips CurrentValue, recolors both labels from
 * application color resources, and then awaits the callback given to Configure with the new value.
 * Callers set that callback with Configure and the starting value with Initialize, which colors
 * the labels without invoking the callback. Label text comes from the LeftText and RightText
 * properties or from ApplyLocalization.
 */
using MelteZo.Extension;
using MelteZo.Model.Core;

namespace MelteZo.Ux;

public partial class SegmentedControl : Border, LocalizableElement
{
    /// <summary>
    /// The propertyChanged handler copies the new value straight into the Left label, so bindings
    /// to LeftText update the display.
    /// </summary>
    public static readonly BindableProperty LeftTextProperty = BindableProperty.Create(
        nameof(LeftText),
        typeof(string),
        typeof(SegmentedControl),
        string.Empty,
        BindingMode.TwoWay,
        propertyChanged: static (bindable, _, newVal) =>
        {
            ((SegmentedControl) bindable).Left.Text = (string) newVal;
        });

    public static readonly BindableProperty RightTextProperty = BindableProperty.Create(
        nameof(RightText),
        typeof(string),
        typeof(SegmentedControl),
        string.Empty,
        BindingMode.TwoWay,
        propertyChanged: static (bindable, _, newVal) =>
        {
            ((SegmentedControl) bindable).Right.Text = (string) newVal;
        });

    private Func<bool, Task>? actOnValueChanged;

    private bool currentValue;

    public string LeftText
    {
        get => (string) GetValue(LeftTextProperty);
        set
        {
            // An ordinal match with the current text skips SetValue and the extra change
            // notification.
            if (string.Equals(LeftText, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(LeftTextProperty, value);
            OnPropertyChanged();
        }
    }

    public string RightText
    {
        get => (string) GetValue(RightTextProperty);
        set
        {
            if (string.Equals(RightText, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(RightTextProperty, value);
            OnPropertyChanged();
        }
    }

    private Func<bool, Task>? ActOnValueChanged
    {
        get => actOnValueChanged;
        set
        {
            if (object.Equals(actOnValueChanged, value))
            {
                return;
            }

            actOnValueChanged = value;
            OnPropertyChanged();
        }
    }

    public bool CurrentValue
    {
        get => currentValue;
        set
        {
            if (currentValue == value)
            {
                return;
            }

            currentValue = value;
            OnPropertyChanged();
        }
    }

    public SegmentedControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Writes the labels directly, so LeftText and RightText keep their previous values.
    /// </summary>
    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        Left.Text = catalog.GetString("Si");
        Right.Text = catalog.GetString("No");
    }

    /// <summary>
    /// Passing null, the default, clears any earlier callback, so taps then change only the value
    /// and colors.
    /// </summary>
    internal void Configure(Func<bool, Task> actOnValueChanged = null)
    {
        ActOnValueChanged = actOnValueChanged;
    }

    /// <summary>
    /// Initialize(false) sets CurrentValue to false and highlights Right, with no callback. The
    /// task is already complete because nothing is awaited.
    /// </summary>
    internal Task Initialize(bool initialValue = true)
    {
        CurrentValue = initialValue;

        if (CurrentValue)
        {
            SetLabels(Left, Right);
        }
        else
        {
            SetLabels(Right, Left);
        }

        return Task.CompletedTask;
    }

    private async void HandleLeftTapped(object sender, EventArgs e)
    {
        // Tapping the already selected side returns here, so the callback runs only on a real
        // change.
        if (CurrentValue)
        {
            return;
        }

        // The value and colors change before the callback is awaited, so the new selection shows
        // while it runs.
        CurrentValue = true;
        SetLabels(Left, Right);

        if (ActOnValueChanged is not null)
        {
            await ActOnValueChanged(true);
        }
    }

    private async void HandleRightTapped(object sender, EventArgs e)
    {
        if (!CurrentValue)
        {
            return;
        }

        CurrentValue = false;
        SetLabels(Right, Left);

        if (ActOnValueChanged is not null)
        {
            await ActOnValueChanged(false);
        }
    }

    /// <summary>
    /// The selected label gets a darkBlueGrey background with white text, and the other a
    /// whiteThree background with brownishGrey text.
    /// </summary>
    private static void SetLabels(Label selected, Label unselected)
    {
        // The colors come from application resources, so nothing is styled while no application is
        // running.
        if (Application.Current is null)
        {
            return;
        }

        Color white = ResourceExtensions.GetResource<Color>("white");
        Color whiteThree = ResourceExtensions.GetResource<Color>("whiteThree");
        Color brownishGrey = ResourceExtensions.GetResource<Color>("brownishGrey");
        Color darkBlueGrey = ResourceExtensions.GetResource<Color>("darkBlueGrey");

        // Each label is styled only when both of its colors resolve, so a missing resource leaves
        // that label's earlier colors in place.
        if (darkBlueGrey is not null && white is not null)
        {
            StyleLabel(selected, darkBlueGrey, white);
        }

        if (whiteThree is not null && brownishGrey is not null)
        {
            StyleLabel(unselected, whiteThree, brownishGrey);
        }
    }

    private static void StyleLabel(Label label, Color backgroundColor, Color textColor)
    {
        label.BackgroundColor = backgroundColor;
        label.TextColor = textColor;
    }
}
