/*
 * Provides the shared selection logic for panels of filter buttons, leaving the layout to
 * subclasses, which supply Filters, ExpectedHeight and Configure and fill FilterButtons. Button
 * select and deselect events are expected to reach DidSelectItem and DidDeselectItem, which apply
 * the single-selection and mandatory-selection rules to the buttons and then run the caller's
 * callbacks. The current selection can be read from Filters as ids or from the buttons as filter
 * objects. It can be changed by id or cleared.
 */
using System.Collections.Generic;
using Microsoft.Maui.Layouts;

namespace MelteZo.Ux;

public abstract partial class FiltersPanelContent : ScrollView
{
    /// <summary>
    /// Layout constants shared with subclasses: the grid panel uses RowsHeight for its height
    /// estimate and the two margins as its default padding.
    /// </summary>
    internal const double RowsHeight = 56;
    internal const double VerticalMargin = 30;
    internal const double HorizontalMargin = 32;
    private List<FilterElementButton> _filterButtons;
    /// <summary>
    /// With these defaults, any number of filters may be on at once and all may be off.
    /// </summary>
    private bool _multiSelection = true;
    private Action _actOnSelection;
    private Action _actOnDeselect;
    private bool _mandatorySelection = false;
    
    public abstract double ExpectedHeight { get; }
    public abstract List<AbstractFilterType> Filters { get; set; }
    
    public abstract void Configure(List<AbstractFilterType> filters, Action actOnSelection = null, Action actOnDeselect = null);

    public List<FilterElementButton> FilterButtons
    {
        get => _filterButtons;
        set
        {
            // Reassigning the same list reference raises no change notification.
            if (Equals(_filterButtons, value)) return;
            _filterButtons = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Reads state from Filters, not from the buttons, so Filters must be set before this is read;
    /// selected filters with a null Id are left out.
    /// </summary>
    public List<string> SelectedFiltersIds
    {
        get
        {
            var selectedFilters = new List<string>();
            foreach (var filter in Filters)
            {
                if (filter is { IsSelected: true, Id: not null })
                {
                    selectedFilters.Add(filter.Id);
                }
            }
            return selectedFilters;
        }
    }

    public Action ActOnSelection
    {
        get => _actOnSelection;
        set
        {
            if (Equals(_actOnSelection, value)) return;
            _actOnSelection = value;
            OnPropertyChanged();
        }
    }
    
    public Action ActOnDeselect
    {
        get => _actOnDeselect;
        set
        {
            if (Equals(_actOnDeselect, value)) return;
            _actOnDeselect = value;
            OnPropertyChanged();
        }
    }

    public bool MultiSelection
    {
        get { return _multiSelection; }
        set
        {
            if (_multiSelection == value) return;
            _multiSelection = value;
            OnPropertyChanged();
        }
    }
    
    public bool MandatorySelection
    {
        get { return _mandatorySelection; }
        set
        {
            if (_mandatorySelection == value) return;
            _mandatorySelection = value;
            OnPropertyChanged();
        }
    }


    protected FiltersPanelContent()
    {
    }
    
    /// <summary>
    /// Under single selection, turning a filter on turns off every button whose filter Id differs.
    /// For example, with A and B on, selecting C leaves only C on. Buttons sharing C's Id stay on.
    /// ActOnSelection runs whether or not anything was cleared.
    /// </summary>
    public void DidSelectItem(AbstractFilterType selectedFilter)
    {
        //If singleSelection, we need to unselect the others
        if (selectedFilter.IsSelected && !MultiSelection)
        {
            if (FilterButtons != null)
            {
                foreach (var button in FilterButtons)
                {
                    if (button.Filter.Id != selectedFilter.Id)
                    {
                        button.IsSelected = false;
                    }
                }
            }
        }
        
        ActOnSelection?.Invoke();
    }
    
    /// <summary>
    /// Under single plus mandatory selection, the first button matching the deselected filter's Id
    /// is switched back on, so the choice cannot be emptied. ActOnDeselect still runs afterwards.
    /// </summary>
    public void DidDeselectItem(AbstractFilterType selectedFilter)
    {
        //If singleSelection and mandatory, we need to keep one selected
        if (!MultiSelection && MandatorySelection)
        {
            if (FilterButtons != null)
            {
                foreach (var button in FilterButtons)
                {
                    if (button.Filter.Id == selectedFilter.Id)
                    {
                        button.IsSelected = true;
                        break;
                    }
                }
            }
        }
        
        ActOnDeselect?.Invoke();
    }

    /// <summary>
    /// Each button with a non-null Id ends up on exactly when its Id is in selectedIds; buttons
    /// with a null Id keep their state.
    /// </summary>
    public void SetSelectedFiltersByIds(List<string> selectedIds)
    {
        if (FilterButtons == null) return;
        
        foreach (var button in FilterButtons)
        {
            if (button.Filter.Id != null)
            {
                button.IsSelected = selectedIds.Contains(button.Filter.Id);
            }
        }
    }

    public void ResetFilters()
    {
        if (FilterButtons == null) return;

        foreach (var button in FilterButtons)
        {
            button.IsSelected = false;
        }

    }

    /// <summary>
    /// Returns an empty list rather than null when no buttons have been built yet.
    /// </summary>
    public List<AbstractFilterType> GetCurrentSelection()
    {
        if (FilterButtons == null) return new List<AbstractFilterType>();
        return FilterButtons.Select(s => s.Filter).Where(w => w.IsSelected).ToList();
    }
    
}
