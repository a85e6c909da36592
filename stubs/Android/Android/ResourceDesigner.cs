// Stands in for the Android resource designer (_Microsoft.Android.Resource.Designer), which the
// Android build generates from the app's Resources folder: the ids of the resources the app names.
namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant
    {
        public class Color
        {
            public const int colorPrimary = 0x7f050000;
        }

        public class Drawable
        {
            public const int icon_handle = 0x7f070000;
            public const int notificationer_icon = 0x7f070001;
        }

        public class Mipmap
        {
            public const int icon = 0x7f0d0000;
        }

        public class String
        {
            public const int app_name = 0x7f110000;
        }
    }

    public class Resource : ResourceConstant
    {
    }
}
