/*
 * Lays the row out as a two-column, two-row grid and puts the tap recognizer on the whole grid, so
 * a tap anywhere in the row, separator included, reaches HandleTargetTapped. Until Configure
 * stores a callback, taps do nothing. Until ApplyLocalization runs, the label shows the asterisked
 * text set in the constructor.
 */
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;

/// <summary>
/// The row that offers the utilizer's own position as the target of a search: the localize icon
/// and "La tua posizione". Tapping it calls the callback given to Configure.
/// </summary>
public class NearbyPageSearchTarget : ContentView, LocalizableElement
{
    private readonly Label TargetLabel;

    public NearbyPageSearchTarget()
    {
        // The first row takes the remaining height and the second is one unit high, holding only
        // the separator; the fixed 48-unit first column keeps the icon centred at the same place
        // whatever the label's width.
        var targetGrid = new Grid
        {
            ColumnSpacing = 0,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(48)),
                new ColumnDefinition(GridLength.Star)
            }
        };
        targetGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "white");
        var targetTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        targetTap.Tapped += HandleTargetTapped;
        targetGrid.GestureRecognizers.Add(targetTap);

        var targetIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 16,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("localize_icon.png"),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 16
        };
        targetGrid.Add(targetIcon, 0, 0);

        TargetLabel = new Label
        {
            FontSize = 14,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Text = "*La tua posizione",
            VerticalOptions = LayoutOptions.Center
        };
        // Style and colours come from dynamic resources, so they follow later changes to the
        // resources named MontTitle2, white and whiteThree.
        TargetLabel.SetDynamicResource(VisualElement.StyleProperty, "MontTitle2");
        targetGrid.Add(TargetLabel, 1, 0);

        var separator = new BoxView
        {
            Margin = new Thickness(14, 0, 14, 0)
        };
        separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "whiteThree");
        targetGrid.Add(separator, 0, 1);
        // The span is set after adding, so the separator covers both columns, inset 14 units at
        // each end by its margin.
        Grid.SetColumnSpan(separator, 2);

        Content = targetGrid;
    }

    private Func<Task>? ActOnTargetTapped { get; set; }

    public void Configure(Func<Task> actOnTargetTapped)
    {
        ActOnTargetTapped = actOnTargetTapped;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        TargetLabel.Text = catalog.GetString("La tua posizione");
    }

    /// <summary>
    /// The gesture does not wait for this handler to finish, so a second tap while the callback is
    /// still running starts another call.
    /// </summary>
    private async void HandleTargetTapped(object? sender, TappedEventArgs e)
    {
        if (ActOnTargetTapped != null)
            await ActOnTargetTapped();
    }
}
