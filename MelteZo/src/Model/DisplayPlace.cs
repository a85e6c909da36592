/*
 * A bindable model for one place, carrying its name, coordinates, municipality, distance and icon.
 * Each property setter is internal and ignores a value equal to the current one; otherwise it
 * stores the value and raises PropertyChanged, so bound UI refreshes only on real changes.
 * Description is derived from Municipality, Distance and FormattedDistance, and those three
 * setters also raise a change for Description. GetLocation and GetPosition turn the two nullable
 * coordinates into map types.
 */
using System;
using System.ComponentModel;
using MelteZo.Model.Core;
using Maui.GoogleMaps;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model
{
    public class DisplayPlace : GeotaggedEntity, INotifyPropertyChanged
    {
        private string id;

        public string Id
        {
            get { return id; }
            internal set
            {
                // The comparison is ordinal, so a change in letter case counts as a new value,
                // while assigning null over null raises nothing.
                if (string.Equals(id, value, StringComparison.Ordinal)) return;

                id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        private string name;

        public string Name
        {
            get { return name; }
            internal set
            {
                if (string.Equals(name, value, StringComparison.Ordinal)) return;

                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }


        private double? latitude;

        public double? Latitude
        {
            get { return latitude; }
            internal set
            {
                // The nullable values are compared as boxed objects, so null against null counts
                // as equal and raises no event.
                if (double.Equals(latitude, value)) return;

                latitude = value;
                RaisePropertyChanged(nameof(Latitude));
            }
        }

        private double? longitude;

        public double? Longitude
        {
            get { return longitude; }
            internal set
            {
                if (double.Equals(longitude, value)) return;

                longitude = value;
                RaisePropertyChanged(nameof(Longitude));
            }
        }

        private string municipality;

        public string Municipality
        {
            get { return municipality; }
            internal set
            {
                if (string.Equals(municipality, value, StringComparison.Ordinal)) return;

                municipality = value;
                // Description is raised before Municipality, because the derived text starts with
                // the municipality and would otherwise show a stale value.
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(Municipality));
            }
        }


        private double? distance;

        public double? Distance
        {
            get { return distance; }
            internal set
            {
                // Distance only decides whether the formatted text is shown at all.
                // FormattedDistance holds the text and is assigned separately, so setting one does
                // not update the other.
                if (double.Equals(distance, value)) return;

                distance = value;
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(Distance));
            }
        }

        private string formattedDistance;

        public string FormattedDistance
        {
            get { return formattedDistance; }
            internal set
            {
                if (string.Equals(formattedDistance, value, StringComparison.Ordinal)) return;

                formattedDistance = value;
                RaisePropertyChanged(nameof(Description));
                RaisePropertyChanged(nameof(FormattedDistance));
            }
        }

        private string address;

        public string Address
        {
            get { return address; }
            internal set
            {
                if (string.Equals(address, value, StringComparison.Ordinal)) return;

                address = value;
                RaisePropertyChanged(nameof(Address));
            }
        }

        private string icon;

        public string Icon
        {
            get { return icon; }
            internal set
            {
                if (string.Equals(icon, value, StringComparison.Ordinal)) return;

                icon = value;
                RaisePropertyChanged(nameof(Icon));
            }
        }

        private bool isLastElementInList;

        public bool IsLastElementInList
        {
            get { return isLastElementInList; }
            internal set
            {
                if (isLastElementInList == value) return;

                isLastElementInList = value;
                RaisePropertyChanged(nameof(IsLastElementInList));
            }
        }

        /// <summary>
        /// With Municipality "Town", Distance 2.5 and FormattedDistance "2.5 km" this gives "Town
        /// 2.5 km". With Distance null it gives just "Town", even if FormattedDistance still holds
        /// text.
        /// </summary>
        public string Description => Distance.HasValue ? $"{Municipality} {FormattedDistance}" : Municipality;

        public string CtaIcon => "arrow_top_left.png";


        /// <summary>
        /// Assigns through the two setters, so each coordinate that actually changes raises its own
        /// event. A null displayPlace throws a NullReferenceException.
        /// </summary>
        public static void SetCoordinate(ref DisplayPlace displayPlace, double? latitude, double? longitude)
        {
            displayPlace.Latitude = latitude;
            displayPlace.Longitude = longitude;
        }

        /// <summary>
        /// Marking the backing field NonSerialized keeps the subscribed handlers out of binary
        /// serialization of the place.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Same as RaisePropertyChanged, kept under a second name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) => RaisePropertyChanged(propertyName);

        /// <summary>
        /// Null while the place has no coordinates.
        /// </summary>
        public Location GetLocation() =>
            Latitude != null && Longitude != null ? new Location(Latitude.Value, Longitude.Value) : null;

        /// <summary>
        /// Returns null as soon as either coordinate is missing; a place with only one coordinate
        /// gets no position.
        /// </summary>
        public Position? GetPosition() =>
            Latitude != null && Longitude != null ? new Position(Latitude.Value, Longitude.Value) : null;
    }
}
