/*
 * Models a selectable tab with an id, title, selected and disabled flags, and a nested style
 * object of layout options and margins. The constructor always applies the default style, and
 * SetSingleItemTabStyle can later overwrite the same style object. The static factories build one
 * unselected, enabled element per enum value. Each element's Id is the enum member name, and its
 * title comes from the NGettext catalog.
 */
using System.CodeDom.Compiler;
using PropertyChanged;

namespace MelteZo.Model;

[AddINotifyPropertyChangedInterface]
public class VeltalixTabElement
{
    public string Id { get; set; }
    public string Title { get; set; }
    public bool IsSelected { get; set; }
    public bool IsDisabled { get; set; }
    public VeltalixTabStyle TabStyle { get; set; }

    public VeltalixTabElement(string id, string title, bool isSelected, bool isDisabled)
    {
        Id = id;
        Title = title;
        IsSelected = isSelected;
        IsDisabled = isDisabled;
        SetDefaultTabStyle();
    }

    public void SetDefaultTabStyle()
    {
        // Reuses an existing style object rather than replacing it, so anything bound to TabStyle
        // sees its properties change in place.
        TabStyle ??= new VeltalixTabStyle();
        TabStyle.ContainerHorizontalOptions = LayoutOptions.Center;
        TabStyle.LabelHorizontalOptions = LayoutOptions.Center;
        TabStyle.ContainerMargin = new Thickness(0);
        // Thickness takes left, top, right, bottom, so this gives 10 units each side and a bottom
        // margin of -3.
        TabStyle.LabelMargin = new Thickness(10, 0, 10, -3);
        // This is 1 in the default style and 0 in the single-item style.
        TabStyle.SelectionIndicatorVisibility = 1;
    }

    public void SetSingleItemTabStyle()
    {
        TabStyle ??= new VeltalixTabStyle();
        // Unlike the default centred layout, both container and label start-align and expand, and
        // the label side margins widen to 30.
        TabStyle.ContainerHorizontalOptions = LayoutOptions.StartAndExpand;
        TabStyle.LabelHorizontalOptions = LayoutOptions.StartAndExpand;
        TabStyle.ContainerMargin = new Thickness(0);
        TabStyle.LabelMargin = new Thickness(30, 0, 30, -3);
        TabStyle.SelectionIndicatorVisibility = 0;
    }

    public static IEnumerable<VeltalixTabElement> FromSearchType(NGettext.ICatalog catalog)
    {
        List<VeltalixTabElement> enumValuesElements = [];
        // Values come in the enum's declared order. A value not matched by the switch still yields
        // an element, but with an empty title.
        foreach (var enumValue in Enum.GetValues(typeof(SearchType)))
        {
            // On a boxed enum, ToString gives the member name, which becomes the element Id.
            if (enumValue.ToString() is {} enumValueString)
            {
                string title = enumValue switch
                {
                    SearchType.Near => catalog.GetString("Più vicine"),
                    SearchType.Cheap => catalog.GetString("Più economiche"),
                    _ => string.Empty
                };
                VeltalixTabElement element = new(enumValueString, title, false, false);
                enumValuesElements.Add(element);
            }
        }

        return enumValuesElements;
    }

    public static IEnumerable<VeltalixTabElement> FromFuelServiceType(NGettext.ICatalog catalog)
    {
        List<VeltalixTabElement> enumValuesElements = [];
        // Follows the same pattern as FromSearchType, using FuelServiceType values and titles.
        foreach (var enumValue in Enum.GetValues(typeof(FuelServiceType)))
        {
            if (enumValue.ToString() is {} enumValueString)
            {
                string title = enumValue switch
                {
                    FuelServiceType.Served => catalog.GetString("Servito"),
                    FuelServiceType.Self => catalog.GetString("Self"),
                    _ => string.Empty
                };
                VeltalixTabElement element = new(enumValueString, title, false, false);
                enumValuesElements.Add(element);
            }
        }

        return enumValuesElements;
    }
    
    [AddINotifyPropertyChangedInterface]
    public class VeltalixTabStyle
    {
        public LayoutOptions ContainerHorizontalOptions { get; set; }
        public Thickness ContainerMargin { get; set; }
        public LayoutOptions LabelHorizontalOptions { get; set; }
        public Thickness LabelMargin { get; set; }
        public double SelectionIndicatorVisibility { get; set; }
    }

    public string CustomState
    {
        get
        {
            // Disabled takes precedence over selection, so IsDisabled true and IsSelected true
            // gives "Disabled".
            return IsDisabled ? "Disabled" : IsSelected ? "Selected" : "Unselected";
        }
    }
}
