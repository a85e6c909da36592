using MelteZo.Model;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux
{
    public class PanHunter : View
    {
        /// <summary>
        /// Defaults to the rear camera; one-way binding means the page sets the camera and the
        /// control never writes back.
        /// </summary>
        public static readonly BindableProperty CameraProperty = BindableProperty.Create(
            nameof(Camera), typeof(CameraOptions), typeof(PanHunter), CameraOptions.Rear,
            BindingMode.OneWay, null, null);

        public CameraOptions Camera
        {
            get => (CameraOptions)GetValue(CameraProperty);
            set
            {
                // Skips redundant sets so no change notification fires.
                if (Camera == value)
                    return;

                SetValue(CameraProperty, value);
                OnPropertyChanged(nameof(Camera));
            }
        }
    }
}
