// Stands in for the AndroidX AppCompat and Core bindings (AndroidX.AppCompat.App,
// AndroidX.Core.Content) that the app's activity and Airship autopilot call.
using Android.App;
using Android.Content;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }

    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;

        /// <summary>
        /// The night mode every AppCompat activity of the process uses.
        /// </summary>
        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// The colour value of a colour resource. The stand-in holds no resource values, so the
        /// lookup finds nothing and gives 0.
        /// </summary>
        public static int GetColor(Context context, int id) => 0;
    }
}
