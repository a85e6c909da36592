/*
 * A map pin that keeps its station id and two icon names and starts out showing the unselected
 * icon. The public SetIcon switches the displayed icon to any given path.
 */
using Maui.GoogleMaps;
using System.IO;

namespace MelteZo.Ux
{
	public class ServiceStationPin : Pin
	{
        public ServiceStationPin(PinType type, Position position, string label, string address, string serviceStationId, string unselectedIcon, string selectedIcon)
        {
            base.Type = type;
            base.Position = position;
            base.Label = label;
            base.Address = string.Empty;
            ServiceStationId = serviceStationId;
            UnselectedIcon = unselectedIcon;
            SelectedIcon = selectedIcon;
            // The tag carries the same id as ServiceStationId, so code holding only the base Pin
            // can still read it.
            base.Tag = serviceStationId;
            // Must run after the icon properties are assigned, since it reads UnselectedIcon.
            SetIcon();
        }

        public string ServiceStationId { get; }

        public string UnselectedIcon { get; }

        public string SelectedIcon { get; }

		public void SetIcon(string iconSource)
		{
			var iconRef = iconSource;
			// Strips the folder and extension, so "icons/pin.png" becomes "pin" before the bundle
			// lookup.
			iconRef = Path.GetFileNameWithoutExtension(iconRef);
			base.Icon = BitmapDescriptorFactory.FromBundle(iconRef);
		}

		private void SetIcon()
		{
			var iconRef = Path.GetFileNameWithoutExtension(UnselectedIcon);
			base.Icon = BitmapDescriptorFactory.FromBundle(iconRef);
		}
	}
}
