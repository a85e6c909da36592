// Stands in for Android.OS of the Android platform assembly (Mono.Android): saved-state bundles,
// window tokens and the running system's version (reported as API 36, the level MAUI 10 targets).
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        P = 28,
        S = 31,
        Baklava = 36,
    }

    public class Build : Java.Lang.Object
    {
        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Baklava;
        }
    }
}
