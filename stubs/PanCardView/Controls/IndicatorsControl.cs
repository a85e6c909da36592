// Stands in for PanCardView.Controls.IndicatorsControl: a horizontal row with one indicator per
// card of the CardsView it sits in, made from ItemTemplate, the selected card's indicator styled
// with SelectedIndicatorStyle and the others with UnselectedIndicatorStyle.
namespace PanCardView.Controls;

public class IndicatorsControl : StackLayout
{
    public static readonly BindableProperty SelectedIndicatorStyleProperty =
        BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((IndicatorsControl)bindable).Restyle());

    public static readonly BindableProperty UnselectedIndicatorStyleProperty =
        BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((IndicatorsControl)bindable).Restyle());

    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(IndicatorsControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((IndicatorsControl)bindable).Rebuild());

    int count;
    int selectedIndex;

    public IndicatorsControl()
    {
        Orientation = StackOrientation.Horizontal;
        HorizontalOptions = LayoutOptions.Center;
        VerticalOptions = LayoutOptions.End;
    }

    public Style SelectedIndicatorStyle
    {
        get => (Style)GetValue(SelectedIndicatorStyleProperty);
        set => SetValue(SelectedIndicatorStyleProperty, value);
    }

    public Style UnselectedIndicatorStyle
    {
        get => (Style)GetValue(UnselectedIndicatorStyleProperty);
        set => SetValue(UnselectedIndicatorStyleProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    /// <summary>Called by the CardsView with its number of cards and the selected index.</summary>
    internal void Show(int count, int selectedIndex)
    {
        this.selectedIndex = selectedIndex;
        if (this.count != count)
        {
            this.count = count;
            Rebuild();
        }
        else
        {
            Restyle();
        }
    }

    void Rebuild()
    {
        Children.Clear();
        for (var i = 0; i < count; i++)
        {
            if (ItemTemplate?.CreateContent() is View indicator)
            {
                Children.Add(indicator);
            }
        }

        Restyle();
    }

    void Restyle()
    {
        for (var i = 0; i < Children.Count; i++)
        {
            ((View)Children[i]).Style = i == selectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle;
        }
    }
}
