/*
 * Wraps fuel types, fuel brands, charging and connector types and search or direction radii as
 * bindable items with an id, a display name, an optional icon key and an optional tap command.
 * Each setter compares the new value with the old one and raises PropertyChanged only when it
 * differs, using event args cached in PropertyNames. Static factories copy a model record into a
 * concrete subclass and put its name into both Name and InvariantName. Subclasses supply
 * IsSelected and can raise their own notifications through the protected helpers.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using MelteZo.Model;

namespace MelteZo.Ux
{
    public abstract class AbstractFilterType : INotifyPropertyChanged
    {
        string _id;
        string _name;
        string _invariantName;
        string _icon;
        ICommand _tappedCommand;

        /// <summary>
        /// Keeps the event's backing field out of serialization, so subscribed handlers are not
        /// serialized along with the item.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each subclass decides how selection is stored and whether changing it raises a
        /// notification.
        /// </summary>
        public abstract bool IsSelected { get; set; }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Ordinal comparison means a value differing only in case or culture still counts
                // as a change; assigning the same value, including null over null, raises nothing.
                if (!string.Equals(_id, value, StringComparison.Ordinal))
                {
                    _id = value;
                    this.OnNotifyPropertyChanged(PropertyNames.Id);
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (!string.Equals(_name, value, StringComparison.Ordinal))
                {
                    _name = value;
                    this.OnNotifyPropertyChanged(PropertyNames.Name);
                }
            }
        }

        public string InvariantName
        {
            get
            {
                return _invariantName;
            }
            set
            {
                if (!string.Equals(_invariantName, value, StringComparison.Ordinal))
                {
                    _invariantName = value;
                    this.OnNotifyPropertyChanged(PropertyNames.InvariantName);
                }
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                if (!string.Equals(_icon, value, StringComparison.Ordinal))
                {
                    _icon = value;
                    // HasIcon and HasNotIcon are computed from Icon, so they are raised too;
                    // otherwise bindings to them would keep the old state.
                    this.OnNotifyPropertyChanged(PropertyNames.HasIcon);
                    this.OnNotifyPropertyChanged(PropertyNames.HasNotIcon);
                    this.OnNotifyPropertyChanged(PropertyNames.Icon);
                }
            }
        }

        public ICommand TappedCommand
        {
            get
            {
                return _tappedCommand;
            }
            set
            {
                // For commands this is reference equality unless the command type overrides
                // Equals.
                if (!object.Equals(_tappedCommand, value))
                {
                    _tappedCommand = value;
                    this.OnNotifyPropertyChanged(PropertyNames.TappedCommand);
                }
            }
        }

        public bool HasIcon
        {
            get
            {
                // Only null means no icon; an empty string still makes HasIcon true.
                return this.Icon != null;
            }
        }

        public bool HasNotIcon
        {
            get
            {
                return this.Icon == null;
            }
        }

        public static AbstractFilterType FromDisplayFuelType(DisplayFuelType displayFuelType, ICommand tappedCommand = null)
        {
            // Name and InvariantName start equal; Name has a public setter and can later be
            // replaced while InvariantName keeps the source name.
            return new AbstractFuelType
            {
                Id = displayFuelType.Id,
                InvariantName = displayFuelType.Name,
                Name = displayFuelType.Name,
                TappedCommand = tappedCommand
            };
        }

        public static AbstractFilterType FromDisplayFuelBrand(DisplayFuelBrand displayFuelBrand, ICommand tappedCommand = null)
        {
            return new AbstractFuelBrand
            {
                Id = displayFuelBrand.Id,
                InvariantName = displayFuelBrand.Name,
                Name = displayFuelBrand.Name,
                TappedCommand = tappedCommand
            };
        }

        public static AbstractFilterType FromDisplayChargingType(DisplayChargingType displayChargingType, ICommand tappedCommand = null)
        {
            return new AbstractChargingType
            {
                Id = displayChargingType.Id,
                InvariantName = displayChargingType.Name,
                Name = displayChargingType.Name,
                TappedCommand = tappedCommand
            };
        }

        public static AbstractFilterType FromDisplayConnectorType(DisplayConnectorType displayConnectorType, ICommand tappedCommand = null)
        {
            // Connector types also become AbstractChargingType, but unlike FromDisplayChargingType
            // they get an icon key built from the id, e.g. Id "2" gives "connector_2", so HasIcon
            // is true.
            return new AbstractChargingType
            {
                Id = displayConnectorType.Id,
                InvariantName = displayConnectorType.Name,
                Name = displayConnectorType.Name,
                TappedCommand = tappedCommand,
                Icon = $"connector_{displayConnectorType.Id}"
            };
        }

        /// <summary>
        /// Search and direction radii both become AbstractSearchRadius, using Description as the
        /// display name.
        /// </summary>
        public static AbstractFilterType FromSearchRadius(SearchRadius searchRadius, ICommand tappedCommand = null)
        {
            return new AbstractSearchRadius
            {
                Id = searchRadius.Id,
                InvariantName = searchRadius.Description,
                Name = searchRadius.Description,
                TappedCommand = tappedCommand
            };
        }

        public static AbstractFilterType FromDirectionRadius(DirectionRadius directionRadius, ICommand tappedCommand = null)
        {
            return new AbstractSearchRadius
            {
                Id = directionRadius.Id,
                InvariantName = directionRadius.Description,
                Name = directionRadius.Description,
                TappedCommand = tappedCommand
            };
        }

        protected void OnNotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, eventArgs);
            }
        }

        /// <summary>
        /// The string overload allocates new event args on each call, unlike the cached ones used
        /// by the setters.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) =>
            OnNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Same as OnPropertyChanged, for subclasses that call it by this name.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) => OnPropertyChanged(propertyName);

        /// <summary>
        /// One shared set of event args serves every instance; each string must match its property
        /// name exactly or bindings will not refresh.
        /// </summary>
        private static class PropertyNames
        {
            public static readonly PropertyChangedEventArgs Id = new PropertyChangedEventArgs("Id");
            public static readonly PropertyChangedEventArgs Name = new PropertyChangedEventArgs("Name");
            public static readonly PropertyChangedEventArgs InvariantName = new PropertyChangedEventArgs("InvariantName");
            public static readonly PropertyChangedEventArgs HasIcon = new PropertyChangedEventArgs("HasIcon");
            public static readonly PropertyChangedEventArgs HasNotIcon = new PropertyChangedEventArgs("HasNotIcon");
            public static readonly PropertyChangedEventArgs Icon = new PropertyChangedEventArgs("Icon");
            public static readonly PropertyChangedEventArgs TappedCommand = new PropertyChangedEventArgs("TappedCommand");
        }
    }
}
