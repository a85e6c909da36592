/*
 * Returns the key's value from the first merged dictionary holding it, cast to T. The top-level
 * resources are not searched, and the result is null when the key is absent or not a T.
 */
using Microsoft.Maui.Controls;

namespace MelteZo.Extension
{
    public static class ResourceExtensions
    {
        public static T GetResource<T>(this string key) where T : class
        {
            return Application.Current?.Resources?.MergedDictionaries?.FirstOrDefault(x => x.Keys.Contains(key))?[key] as T;
        }
    }
}
