/*
 * Carries a directions filter selection: the chosen fuel type ids, fuel brand ids and a search
 * radius id.
 */
using System.Collections.Generic;

using PropertyChanged;

namespace MelteZo.Model;

[AddINotifyPropertyChangedInterface]
public class DirectionsFilterConfiguration
{
    public IEnumerable<string> FuelTypeIds { get; set; }
    public IEnumerable<string> FuelBrandIds { get; set; }
    public string SearchRadiusId { get; set; }

    public DirectionsFilterConfiguration() { }
}
