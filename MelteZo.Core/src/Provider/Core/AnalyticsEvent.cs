/*
 * An analytics event, made of a name and string parameters.
 */
using System.Collections.Generic;

namespace MelteZo.Provider.Core;

public interface AnalyticsEvent
{
    string Name { get; }

    Dictionary<string, string> ToDictionary();
}
