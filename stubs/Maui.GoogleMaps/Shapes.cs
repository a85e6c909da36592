// Stands in for Maui.GoogleMaps.Circle and Polyline (package Maui.GoogleMaps): the shapes drawn
// over the map.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Maui.GoogleMaps;

public sealed class Circle : BindableObject
{
    public Position Center { get; set; }

    public Distance Radius { get; set; }

    public Color? FillColor { get; set; }

    public Color? StrokeColor { get; set; }

    public float StrokeWidth { get; set; }
}

public sealed class Polyline : BindableObject
{
    public IList<Position> Positions { get; } = new ObservableCollection<Position>();

    public Color? StrokeColor { get; set; }

    public float StrokeWidth { get; set; }
}
