// Stands in for Maui.GoogleMaps.Handlers.MapHandler (package Maui.GoogleMaps, Android part): the
// handler of Map, whose platform view is the native map view.
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using MapView = global::Android.Gms.Maps.MapView;

namespace Maui.GoogleMaps.Handlers;

public class MapHandler : ViewHandler<Map, MapView>
{
    public static PropertyMapper<Map, MapHandler> MapMapper = new PropertyMapper<Map, MapHandler>(ViewMapper);

    public MapHandler()
        : base(MapMapper)
    {
    }

    public MapHandler(IPropertyMapper mapper, CommandMapper? commandMapper = null)
        : base(mapper, commandMapper)
    {
    }

    protected override MapView CreatePlatformView()
    {
        return new MapView(global::Android.App.Application.Context);
    }
}
