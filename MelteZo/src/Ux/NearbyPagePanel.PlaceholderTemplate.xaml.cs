/*
 * Supplies an empty placeholder cell for service-station rows and chooses each list row's template
 * from the item's runtime type.
 */
using MelteZo.Model;
using MelteZo.Model.Core;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
   
    public enum PanelVisualComponents
    {
        DragRegion,
        Filters,
        List
    }
   
   
  
    /// <summary>
    /// Returns a cell holding only an empty, zero-spacing stack that fills both directions.
    /// </summary>
    ViewCell LoadServiceStationPlaceholderTemplate() => new ViewCell
    {
        View = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0,
            VerticalOptions = LayoutOptions.FillAndExpand
        }
    };

}
public class GeotaggedEntitySelector : DataTemplateSelector
{
    public DataTemplate ServiceStationTemplate { get; set; }
    public DataTemplate PlaceTemplate { get; set; }

    public DataTemplate LoadingTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        // A null item fails every {} pattern and so gets null, as does any item whose type is not
        // listed.
        return item switch
        {
            {} when item is  DisplayPlace => PlaceTemplate,
            {} when item is DisplayServiceStation => ServiceStationTemplate,
            {} when item is DisplayAutocompleteResultLoading => LoadingTemplate,
            _ => null
        };
    }

   
}
