/*
 * Presents one charging station to the UI: its identifiers, its status, its connector,
 * charging-type and charging-point lists, and a status label and colour derived from the status.
 * ApplyLocalization fills three uppercased status texts, and AvailabilityDescription picks one of
 * them to match Status. Setters return early on an unchanged value and otherwise notify the
 * property and any computed property that depends on it. For that reason, a change to Status or to
 * a status text refreshes the label and colour bindings.
 */
using System.ComponentModel;
using MelteZo.Model.Core;
using Microsoft.Maui.Graphics;
using NGettext;

namespace MelteZo.Model
{
    public class DisplayChargingStation : LocalizableElement, INotifyPropertyChanged
    {
        /// <summary>
        /// ToUpper uses the current culture. Until this runs the status texts are null, so
        /// AvailabilityDescription returns null for a known status.
        /// </summary>
        public void ApplyLocalization(ICatalog catalog)
        {
            AvailableLocalizedText = catalog.GetString("Libero").ToUpper();
            MaintenanceLocalizedText = catalog.GetString("Guasto").ToUpper();
            OccupiedLocalizedText = catalog.GetString("Occupato").ToUpper();
        }

        #region Public properties

        private string availableLocalizedText;

        public string AvailableLocalizedText
        {
            get => availableLocalizedText;
            set
            {
                if (string.Equals(availableLocalizedText, value, StringComparison.Ordinal))
                {
                    return;
                }

                availableLocalizedText = value;

                // AvailabilityDescription may return this text, so it is notified first so the
                // label refreshes.
                RaisePropertyChanged(nameof(AvailabilityDescription));
                RaisePropertyChanged(nameof(AvailableLocalizedText));
            }
        }

        private string maintenanceLocalizedText;

        public string MaintenanceLocalizedText 
        {
            get => maintenanceLocalizedText;
            set
            {
                if (string.Equals(maintenanceLocalizedText, value, StringComparison.Ordinal))
                {
                    return;
                }

                maintenanceLocalizedText = value;

                RaisePropertyChanged(nameof(AvailabilityDescription));
                RaisePropertyChanged(nameof(MaintenanceLocalizedText));
            }
        }

        private string occupiedLocalizedText;

        public string OccupiedLocalizedText
        {
            get => occupiedLocalizedText;
            set
            {
                if (string.Equals(occupiedLocalizedText, value, StringComparison.Ordinal))
                {
                    return;
                }

                occupiedLocalizedText = value;

                RaisePropertyChanged(nameof(AvailabilityDescription));
                RaisePropertyChanged(nameof(OccupiedLocalizedText));
            }
        }

        private string id;

        public string Id 
        {
            get => id;
            set
            {
                if (string.Equals(id, value, StringComparison.Ordinal))
                {
                    return;
                }

                id = value;

                RaisePropertyChanged(nameof(Id));
            }
        }

        private string externalId;
        
        public string ExternalId
        {
            get => externalId;
            set
            {
                if (string.Equals(externalId, value, StringComparison.Ordinal))
                {
                    return;
                }

                externalId = value;

                RaisePropertyChanged(nameof(ExternalId));
            }
        }

        private ChargingPointStatus status;
        
        public ChargingPointStatus Status
        {
            get => status;
            set
            {
                if (status == value)
                {
                    return;
                }

                status = value;

                // Status drives both the label and the colour, so both computed properties are
                // notified along with it.
                RaisePropertyChanged(nameof(AvailabilityDescription));
                RaisePropertyChanged(nameof(AvailabilityColor));
                RaisePropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// The list starts empty rather than null. The setter compares references, so adding to or
        /// removing from the existing list raises no notification, and only assigning a different
        /// list does.
        /// </summary>
        private List<DisplayConnectorType> connectorTypes = new();

        public List<DisplayConnectorType> ConnectorTypes
        {
            get => connectorTypes;
            set
            {
                if (Equals(connectorTypes, value))
                {
                    return;
                }

                connectorTypes = value;

                RaisePropertyChanged(nameof(ConnectorTypes));
            }
        }

        private List<DisplayChargingType> chargingTypes = new();

        public List<DisplayChargingType> ChargingTypes
        {
            get => chargingTypes;
            set
            {
                if (Equals(chargingTypes, value))
                {
                    return;
                }

                chargingTypes = value;

                RaisePropertyChanged(nameof(ChargingTypes));
            }
        }
        
        private List<DisplayChargingPoint> chargingPoints = new();

        public List<DisplayChargingPoint> ChargingPoints
        {
            get => chargingPoints;
            set
            {
                if (Equals(chargingPoints, value))
                {
                    return;
                }

                chargingPoints = value;

                RaisePropertyChanged(nameof(ChargingPoints));
            }
        }
        
        #endregion
        
        /// <summary>
        /// Each of the three known statuses maps to its localized text. Any other status value
        /// yields an empty string.
        /// </summary>
        public string AvailabilityDescription
            => Status switch
            {
                ChargingPointStatus.OCCUPIED => OccupiedLocalizedText,
                ChargingPointStatus.AVAILABLE => AvailableLocalizedText,
                ChargingPointStatus.MAINTENANCE => MaintenanceLocalizedText,
                _ => string.Empty
            };

        /// <summary>
        /// The three known statuses get fixed colours parsed from hex strings. Any other status
        /// falls back to black.
        /// </summary>
        public Color AvailabilityColor => Status switch
        {
            ChargingPointStatus.OCCUPIED => Color.FromArgb("#E20E18"),
            ChargingPointStatus.AVAILABLE => Color.FromArgb("#5DCF33"),
            ChargingPointStatus.MAINTENANCE => Color.FromArgb("#F39200"),
            _ => Colors.Black
        };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke means notifying with no subscribers does nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
