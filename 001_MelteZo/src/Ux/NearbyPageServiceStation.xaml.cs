using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using MelteZo.Model;
using NGettext;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Platform;

namespace MelteZo.Ux
{
    public partial class NearbyPageServiceStation : StackLayout, MelteZo.Model.Core.LocalizableElement
    {
        void HandleCloseIconTapped(object sender, EventArgs e)
        {
            ActOnClosePanel?.Invoke();
        }

        /// <summary>
        /// async void because it is an event handler; an exception thrown by DoShowDirections is
        /// not returned to the caller.
        /// </summary>
        async void HandleAddressTapped(object sender, EventArgs e)
        {
            // Tapping does nothing until both the callback and the station are set.
            if (DoShowDirections != null && ServiceStation != null)
            {
                await DoShowDirections(ServiceStation.Id);
            }
        }
    }
}
