/*
 * Treats the user as registered when Airship returns a non-empty named user id; the id is read
 * right after GetNamedUser, so it only counts if the callback has already run by then.
 */
using AirshipDotNet;
using MelteZo.Push.Service;

namespace MelteZo.Service
{
    internal class StateProviderPreferencesAirship : StateProviderPreferences
    {
        public override bool IsRegistered
        {
            get
            {
                string namedUser = null;
                Airship.Instance.GetNamedUser(nu => { namedUser = nu; });
                return !string.IsNullOrEmpty(namedUser);
            }
        }
    }
}
