/*
 * Defines an analytics event reporting that a screen appeared, with the screen name as its single
 * parameter.
 */
using System.Collections.Generic;

namespace MelteZo.Provider.Core
{
    /// <summary>
    /// A screen came to the front.
    /// </summary>
    public class ComponentAppearing : AnalyticsEvent
    {
        public ComponentAppearing(string componentName)
        {
            ComponentName = componentName;
        }

        public string ComponentName { get; }

        public string Name => nameof(ComponentAppearing);

        /// <summary>
        /// The key comes from nameof, so renaming the property changes the key that is sent.
        /// </summary>
        public Dictionary<string, string> ToDictionary() => new() { [nameof(ComponentName)] = ComponentName };
    }
}
