/*
 * A filter panel that lays out up to four filter buttons in a single row. Configure stores the
 * filters and the selection callbacks, then rebuilds the row. RowPadding is pushed to the inner
 * content view's margin through its change callback, and ExpectedHeight is derived from the row
 * height plus that padding.
 */
using Microsoft.Maui.Controls.Shapes;

namespace MelteZo.Ux;

public partial class RowFiltersPanelContent : FiltersPanelContent
{
    
    #region Bindable Properties
    public static BindableProperty RowPaddingProperty = BindableProperty.Create("RowPadding", 
        typeof(Thickness), typeof(RowFiltersPanelContent), new Thickness(HorizontalMargin, VerticalMargin), BindingMode.TwoWay, 
        null, (bindable, oldValue, newValue) =>
        {
            RowFiltersPanelContent content = (RowFiltersPanelContent)bindable;
            // Applying the margin in the change callback means a binding that sets the value also
            // updates the layout, not just the property setter.
            content.FiltersPanelContentView.Margin = (Thickness)newValue;
        });
    #endregion

    #region Private Variables
    private List<AbstractFilterType> currentFilters;
    #endregion
    
    #region Public Instance Variables

    public Thickness RowPadding {
        get { return (Thickness)GetValue(RowPaddingProperty); }
        set {
            if (RowPadding == value) return;
            SetValue(RowPaddingProperty, value);
            // ExpectedHeight depends on RowPadding, so listeners need to re-read it.
            OnPropertyChanged(nameof(ExpectedHeight));
            OnPropertyChanged();
        }
    }
    
    public double RowHeight => RowsHeight;

    public override List<AbstractFilterType> Filters {
        get => currentFilters;
        set {
            if (Equals(currentFilters, value)) return;
            currentFilters = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// The top padding is doubled, so the bottom is taken to equal the top: a RowHeight of 40 with
    /// a top of 8 gives 56.
    /// </summary>
    public override double ExpectedHeight => RowHeight + (RowPadding.Top * 2);
    
    #endregion

    public RowFiltersPanelContent()
    {
        // Setting the binding context before InitializeComponent lets the XAML bindings resolve
        // against this control.
        BindingContext = this;
        InitializeComponent();
    }
    
    #region Public Instance Methods
    
    public override void Configure(List<AbstractFilterType> filters, Action actOnSelection = null, Action actOnDeselect = null)
    {
        Filters = filters;
        ActOnSelection = actOnSelection;
        ActOnDeselect = actOnDeselect;
        
        BuildStack();
    }

    private void BuildStack()
    {
        if (Filters == null) return;
        
        // Clearing first keeps a repeated Configure from duplicating buttons.
        Stack.Children.Clear();
        FilterButtons = new List<FilterElementButton>();
        
        // i runs from 0 to 3, so at most four buttons are built, and the break stops early when
        // fewer filters exist.
        for (var i = 0; i <= 3; i++)
        {
            // Each button gets its own square-cornered shape instance.
            RoundRectangle roundRectangle = new RoundRectangle()
            {
                CornerRadius = 0
            };
            if (i >= Filters.Count) break;

            FilterElementButton button = new FilterElementButton(Filters[i]);
            button.OnSelect += DidSelectItem;
            button.OnDeselect += DidDeselectItem;
            button.StrokeShape = roundRectangle;
            
            Stack.Children.Add(button);
            FilterButtons.Add(button);
        }
    }
    
    #endregion
}
