/*
 * Supplies Airship's configuration at takeoff: production mode, the EU site, app keys and secrets,
 * and the notification icon and accent color from app resources. The Register attribute gives the
 * class a fixed Java name, and OnAirshipReady does nothing.
 */
using Android.Content;
using Android.Runtime;
using AndroidX.Core.Content;
using UrbanAirship;

namespace MelteZo
{
    [Register("sample.SampleAutopilot")]
    public class SampleAutopilot : Autopilot
    {
        public override void OnAirshipReady(UAirship airship)
        {
        }

        public override AirshipConfigOptions CreateAirshipConfigOptions(Context context)
        {
            var options = new AirshipConfigOptions.Builder()
                .SetInProduction(true)
                .SetDevelopmentAppKey("YOUR_AIRSHIP_APP_KEY")
                .SetDevelopmentAppSecret("YOUR_AIRSHIP_APP_SECRET")
                .SetProductionAppKey("YOUR_AIRSHIP_APP_KEY")
                .SetProductionAppSecret("YOUR_AIRSHIP_APP_SECRET")
                .SetSite("EU")
                .SetNotificationIcon(Resource.Drawable.notificationer_icon)
                .SetNotificationAccentColor(ContextCompat.GetColor(context, Resource.Color.colorPrimary))
                .Build();

            // The base result is discarded, and the options from the builder above are returned.
            base.CreateAirshipConfigOptions(context);

            return options;
        }
    }
}
