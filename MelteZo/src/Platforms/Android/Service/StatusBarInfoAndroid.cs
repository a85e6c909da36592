/*
 * Reads the system status bar height for the given activity in density-independent units.
 */
using System;
using Android.App;
using MelteZo.Service.Core;

namespace MelteZo.Platforms.Android.Service
{
    public class StatusBarInfoAndroid: StatusBarInfo
    {
        private Activity Activity { get; }

        public StatusBarInfoAndroid(Activity activity)
        {
            Activity = activity;
        }

        public int GetStatusBarHeight()
        {
            int statusHeight = 0;
            int resourceId = Activity.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                statusHeight = Activity.Resources.GetDimensionPixelSize(resourceId);
                // Pixels are divided by screen density and rounded, so 72 px at density 3.0 gives
                // 24; the height stays 0 when the resource is not found.
                statusHeight = Convert.ToInt32(statusHeight / Activity.Resources.DisplayMetrics.Density);
            }
            return statusHeight;
        }
    }
}
