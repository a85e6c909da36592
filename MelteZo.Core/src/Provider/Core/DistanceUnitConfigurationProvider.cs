/*
 * An injectable synchronous source of distance units.
 */
using MelteZo.Core;
using MelteZo.Core.Model;
using System.Collections.Generic;

namespace MelteZo.Provider.Core;

public interface DistanceUnitConfigurationProvider : Injectable
{
    IEnumerable<DistanceUnit> GetDistanceUnits();
}
