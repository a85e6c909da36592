// The maps' base class; without this alias MAUI's implicit usings make Map name the launcher.
global using Map = Maui.GoogleMaps.Map;
