namespace MelteZo.Ux;

/// <summary>
/// The addresses a search found, one row each; tapping a row hands its choice to the callback
/// given to Configure.
/// </summary>
public class NearbyPageSearchAddressTargetChoice : ContentView
{
    private readonly StackLayout ChoicesLayout;

    public NearbyPageSearchAddressTargetChoice()
    {
        ChoicesLayout = new StackLayout
        {
            Spacing = 0
        };
        BindableLayout.SetItemTemplate(ChoicesLayout, new DataTemplate(LoadChoiceTemplate));
        Content = ChoicesLayout;
    }

    private Action<ModalAddressChoice>? ActOnChoiceTapped { get; set; }

    public IEnumerable<ModalAddressChoice>? ItemsSource
    {
        get => BindableLayout.GetItemsSource(ChoicesLayout) as IEnumerable<ModalAddressChoice>;
        set => BindableLayout.SetItemsSource(ChoicesLayout, value);
    }

    public void Configure(Action<ModalAddressChoice> actOnChoiceTapped)
    {
        ActOnChoiceTapped = actOnChoiceTapped;
    }

    /// <summary>
    /// One choice: its full address on one line, cut at the end.
    /// </summary>
    private object LoadChoiceTemplate()
    {
        var addressLabel = new Label
        {
            FontSize = 14,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            Padding = new Thickness(0, 10)
        };
        addressLabel.SetDynamicResource(VisualElement.StyleProperty, "MontText5");
        addressLabel.SetBinding(Label.TextProperty, "Item.AddressComplete");
        var choiceTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
        choiceTap.Tapped += HandleChoiceTapped;
        addressLabel.GestureRecognizers.Add(choiceTap);
        return addressLabel;
    }

    private void HandleChoiceTapped(object? sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is ModalAddressChoice choice)
            ActOnChoiceTapped?.Invoke(choice);
    }
}
