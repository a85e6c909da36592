/*
 * Describes a search radius as a number plus a unit, and derives an id and display text from them.
 */
using System.ComponentModel;

using PropertyChanged;

namespace MelteZo.Model;

[AddINotifyPropertyChangedInterface]
public class DirectionRadius
{
    public string UnitOfMeasure { get; set; }
    public int Value { get; set; }
    /// <summary>
    /// For example, Value 5 with unit "km" gives the Id "5km" and the Description "5 km".
    /// </summary>
    public string Id => $"{Value}{UnitOfMeasure}";
    public string Description => $"{Value} {UnitOfMeasure}";

    public DirectionRadius() { }
}
