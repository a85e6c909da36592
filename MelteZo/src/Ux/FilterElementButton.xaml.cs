/*
 * A bordered toggle for one filter: each click flips its selection, copies the new state onto the
 * filter object, swaps the button and label styles, then calls the select or deselect callback
 * with that filter. Its properties raise change notifications for markup bindings against the
 * control itself.
 */
using System.Runtime.CompilerServices;

namespace MelteZo.Ux;

public partial class FilterElementButton : Border
{

    public delegate void OnSelectDelegateMethod(AbstractFilterType filter);

    #region - Campi -
    private OnSelectDelegateMethod onSelect;

    public OnSelectDelegateMethod OnSelect
    {
        get { return onSelect; }
        set
        {
            // Delegate equality compares target and method, so assigning the same handler again
            // raises no notification.
            if (System.Object.Equals(onSelect, value))
            {
                return;
            }
            onSelect = value;
            OnPropertyChanged();
        }
    }

    private OnSelectDelegateMethod onDeselect;

    public OnSelectDelegateMethod OnDeselect
    {
        get { return onDeselect; }
        set
        {
            if (System.Object.Equals(onDeselect, value))
            {
                return;
            }
            onDeselect = value;
            OnPropertyChanged();
        }
    }

    private bool _isSelected;

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                OnPropertyChanged();

                // Filter must be set before selection changes, since the state is copied onto it.
                Filter.IsSelected = value;

                // Both labels share one pair of style keys; the border uses its own pair.
                Style = value ? (Style)Resources["ButtonSelected"] : (Style)Resources["ButtonUnselected"];
                TextLabel.Style = value ? (Style)Resources["LabelSelectedState"] : (Style)Resources["LabelUnselectedState"];
                IconizedTextLabel.Style = value ? (Style)Resources["LabelSelectedState"] : (Style)Resources["LabelUnselectedState"];
            }
        }
    }

    private AbstractFilterType filter;

    public AbstractFilterType Filter
    {
        get { return filter; }
        set
        {
            if (System.Object.Equals(filter, value))
            {
                return;
            }
            filter = value;
            OnPropertyChanged();
        }
    }

    #endregion

    public FilterElementButton(AbstractFilterType filter)
    {
        // Bindings in the markup resolve against this control's own properties.
        BindingContext = this;
        Filter = filter;
        IsSelected = false;
        InitializeComponent();
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // Toggling first means the callback follows the new state: an unselected button becomes
        // selected and reports through OnSelect.
        IsSelected = !IsSelected;
        if (_isSelected)
        {
            if (OnSelect != null) OnSelect(Filter);
        }
        else
        {
            if (OnDeselect != null) OnDeselect(Filter);
        }
    }
}
