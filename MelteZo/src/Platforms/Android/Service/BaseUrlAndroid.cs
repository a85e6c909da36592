/*
 * Supplies the Android asset folder URL as the base URL.
 */
using MelteZo.Service.Core;

namespace MelteZo.Platforms.Android.Service
{
    public class BaseUrlAndroid: BaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
