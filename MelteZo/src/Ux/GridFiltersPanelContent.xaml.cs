/*
 * Lays filters out as a grid of buttons, two per row. Configure stores the filters and callbacks
 * and then builds the grid. Each button is wired to the base selection handlers and placed in
 * row-major order. ExpectedHeight estimates the needed height from the filter count, the fixed row
 * height, the spacing and the padding, so Filters and GridPadding also signal a change to it.
 */
using System.Collections.Generic;
using Microsoft.Maui.Layouts;

namespace MelteZo.Ux;

public partial class GridFiltersPanelContent : FiltersPanelContent
{
    /// <summary>
    /// Defaults to 32 on the left and right and 30 on the top and bottom. A new value is copied
    /// straight onto the grid's margin.
    /// </summary>
    public static BindableProperty GridPaddingProperty = BindableProperty.Create(nameof(GridPadding),
        typeof(Thickness), typeof(RowFiltersPanelContent), new Thickness(HorizontalMargin, VerticalMargin),
        BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
        {
            if (bindable is not GridFiltersPanelContent self) return;
            self.FiltersGrid.Margin = (Thickness)newVal;
        });

    private List<AbstractFilterType> _filters;
    /// <summary>
    /// Number of columns, and the divisor used to turn the filter count into rows.
    /// </summary>
    private const int ItemsForRow = 2;
    
    private const double _itemSpacing = 16;

    public Thickness GridPadding
    {
        get => (Thickness)GetValue(GridPaddingProperty);
        set
        {
            if (GridPadding == value) return;
            SetValue(GridPaddingProperty, value);
            OnPropertyChanged(nameof(ExpectedHeight));
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Default 56; BuildGrid uses it for each button's HeightRequest and for each row's height.
    /// </summary>
    public static BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight),
        typeof(int), typeof(RowFiltersPanelContent), 56,
        BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
        {
            if (bindable is not GridFiltersPanelContent self) return;
        });
    
    public int ItemHeight
    {
        get => (int)GetValue(ItemHeightProperty);
        set
        {
            if (ItemHeight == value) return;
            SetValue(ItemHeightProperty, value);
            OnPropertyChanged();
        }
    }
    
    public override List<AbstractFilterType> Filters
    {
        get => _filters;
        set
        {
            if (Equals(_filters, value)) return;
            _filters = value;
            OnPropertyChanged(nameof(ExpectedHeight));
            OnPropertyChanged();
        }
    }

    public double ItemSpacing => _itemSpacing;
    
    public GridFiltersPanelContent()
    {
        // Set before InitializeComponent so the markup's bindings resolve against this control's
        // own properties.
        BindingContext = this;
        InitializeComponent();
    }
    
    /// <summary>
    /// Filters must be assigned before BuildGrid, which reads Filters and ItemHeight.
    /// </summary>
    public override void Configure(List<AbstractFilterType> filters, Action actOnSelection = null, Action actOnDeselect = null)
    {
        Filters = filters;
        ActOnSelection = actOnSelection;
        ActOnDeselect = actOnDeselect;
        BuildGrid();
    }

    public override double ExpectedHeight
    {
        get
        {
            if (Filters == null) return 0;
            // Ceiling division: 5 filters give (5 + 1) / 2 = 3 rows, so with default padding the
            // height is 56*3 + 16*2 + 60 = 260.
            var rows = (Filters.Count + ItemsForRow - 1) / ItemsForRow;
            return RowsHeight * rows  + ItemSpacing * (rows - 1) + GridPadding.VerticalThickness;
        }
    }


    /// <summary>
    /// Each outer pass fills one row, with the inner loop advancing the filter index and the column
    /// together for up to two columns, and then adds a row definition. For example, 3 filters fill
    /// cells (0,0), (1,0) and (0,1) and add two rows. FilterButtons is replaced with a new list
    /// each call.
    /// </summary>
    private void BuildGrid()
    {
        var i = 0;
        var row = 0;
        FilterButtons = new List<FilterElementButton>();
        while (Filters != null && i < Filters.Count)
        {
            for (var col = 0; col < ItemsForRow && i < Filters.Count; i++, col++)
            {
                if (i >= Filters.Count) break;
                var button = new FilterElementButton(Filters[i]);

                button.HeightRequest = ItemHeight;

                // Routes the button's events to the base handlers that enforce the selection
                // rules.
                button.OnSelect += DidSelectItem;
                button.OnDeselect += DidDeselectItem;
                FiltersGrid.Add(button, col, row);
                FilterButtons.Add(button);
            }

            FiltersGrid.RowDefinitions.Add(new RowDefinition { Height = ItemHeight});

            row++;
        }
        
    }
}
