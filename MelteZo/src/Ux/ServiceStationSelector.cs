/*
 * Chooses a template for each list item: placeholders get the placeholder template, and stations
 * get the charging or service template according to IsInEvContext.
 */
using Microsoft.Maui.Controls;
using MelteZo.Model;

namespace MelteZo.Ux
{
  public class ServiceStationSelector : DataTemplateSelector
  {
    public DataTemplate ServiceStationItemTemplate { get; set; }

    public DataTemplate ServiceStationPlaceholderTemplate
    {
      get;
      set;
    }

    public DataTemplate ChargingStationItemTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
      if (item is DisplayServiceStationPlaceholder)
        return ServiceStationPlaceholderTemplate;

      if (item is DisplayServiceStation serviceStation)
      {
        return serviceStation.IsInEvContext ? ChargingStationItemTemplate : ServiceStationItemTemplate;
      }

      // Any other item type gets no template.
      return null;
    }
  }
}
