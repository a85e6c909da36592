// Stands in for the UrbanAirship Android SDK binding (Autopilot, UAirship, AirshipConfigOptions).
// Automatic take-off finds the app's own Autopilot subclass in the assembly of the application
// it is given (on a device the manifest names it), builds its config options, takes off once and
// tells the autopilot that Airship is ready. UAirship.Shared() keeps the options it flew with.
using System;
using System.Linq;
using Android.Content;

namespace UrbanAirship
{
    public class AirshipConfigOptions : Java.Lang.Object
    {
        AirshipConfigOptions(Builder builder)
        {
            InProduction = builder.inProduction;
            DevelopmentAppKey = builder.developmentAppKey;
            DevelopmentAppSecret = builder.developmentAppSecret;
            ProductionAppKey = builder.productionAppKey;
            ProductionAppSecret = builder.productionAppSecret;
            Site = builder.site;
            NotificationIcon = builder.notificationIcon;
            NotificationAccentColor = builder.notificationAccentColor;
        }

        public bool InProduction { get; }
        public string? DevelopmentAppKey { get; }
        public string? DevelopmentAppSecret { get; }
        public string? ProductionAppKey { get; }
        public string? ProductionAppSecret { get; }
        public string? Site { get; }
        public int NotificationIcon { get; }
        public int NotificationAccentColor { get; }

        /// <summary>
        /// The production key in production, the development key otherwise.
        /// </summary>
        public string? AppKey => InProduction ? ProductionAppKey : DevelopmentAppKey;

        public string? AppSecret => InProduction ? ProductionAppSecret : DevelopmentAppSecret;

        public class Builder : Java.Lang.Object
        {
            internal bool inProduction;
            internal string? developmentAppKey;
            internal string? developmentAppSecret;
            internal string? productionAppKey;
            internal string? productionAppSecret;
            internal string? site;
            internal int notificationIcon;
            internal int notificationAccentColor;

            public Builder SetInProduction(bool inProduction)
            {
                this.inProduction = inProduction;
                return this;
            }

            public Builder SetDevelopmentAppKey(string? appKey)
            {
                developmentAppKey = appKey;
                return this;
            }

            public Builder SetDevelopmentAppSecret(string? appSecret)
            {
                developmentAppSecret = appSecret;
                return this;
            }

            public Builder SetProductionAppKey(string? appKey)
            {
                productionAppKey = appKey;
                return this;
            }

            public Builder SetProductionAppSecret(string? appSecret)
            {
                productionAppSecret = appSecret;
                return this;
            }

            public Builder SetSite(string? site)
            {
                this.site = site;
                return this;
            }

            public Builder SetNotificationIcon(int notificationIcon)
            {
                this.notificationIcon = notificationIcon;
                return this;
            }

            public Builder SetNotificationAccentColor(int notificationAccentColor)
            {
                this.notificationAccentColor = notificationAccentColor;
                return this;
            }

            public AirshipConfigOptions Build() => new AirshipConfigOptions(this);
        }
    }

    public class UAirship : Java.Lang.Object
    {
        static UAirship? shared;

        UAirship(AirshipConfigOptions airshipConfigOptions)
        {
            AirshipConfigOptions = airshipConfigOptions;
        }

        public static bool IsFlying => shared is not null;

        public AirshipConfigOptions AirshipConfigOptions { get; }

        public static UAirship Shared() => shared ?? throw new InvalidOperationException("Airship has not taken off.");

        internal static void TakeOff(AirshipConfigOptions? options, Action<UAirship> onReady)
        {
            shared = new UAirship(options ?? new AirshipConfigOptions.Builder().Build());
            onReady(shared);
        }
    }

    public class Autopilot : Java.Lang.Object
    {
        /// <summary>
        /// Takes off once per process; later calls, or an app without an autopilot, do nothing.
        /// </summary>
        public static void AutomaticTakeOff(Context context)
        {
            if (UAirship.IsFlying)
                return;

            var application = context.ApplicationContext ?? context;
            var autopilotType = application.GetType().Assembly.GetTypes()
                .FirstOrDefault(t => t.IsSubclassOf(typeof(Autopilot)) && !t.IsAbstract);
            if (autopilotType is null)
                return;

            var autopilot = (Autopilot)Activator.CreateInstance(autopilotType)!;
            UAirship.TakeOff(autopilot.CreateAirshipConfigOptions(application), autopilot.OnAirshipReady);
        }

        public virtual void OnAirshipReady(UAirship airship)
        {
        }

        /// <summary>
        /// Null: the stand-in ships no airship config file to read options from.
        /// </summary>
        public virtual AirshipConfigOptions? CreateAirshipConfigOptions(Context context) => null;
    }
}
