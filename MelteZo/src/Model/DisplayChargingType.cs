/*
 * Holds a charging type's id, name and connector id for binding, and raises PropertyChanged only
 * when a value actually changes.
 */
using System.ComponentModel;

namespace MelteZo.Model
{
    public class DisplayChargingType: INotifyPropertyChanged
    {
        private string id;

        public string Id 
        {
            get => id;
            set
            {
                // The ordinal comparison is case-sensitive, so "a" to "A" counts as a change and
                // notifies, while assigning an identical string returns without raising anything.
                if (string.Equals(id, value, StringComparison.Ordinal))
                {
                    return;
                }

                id = value;

                RaisePropertyChanged(nameof(Id));
            }
        }

        private string name;

        public string Name 
        {
            get => name;
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                {
                    return;
                }

                name = value;

                RaisePropertyChanged(nameof(Name));
            }
        }

        private string connectorId;

        public string ConnectorId 
        {
            get => connectorId;
            set
            {
                if (string.Equals(connectorId, value, StringComparison.Ordinal))
                {
                    return;
                }

                connectorId = value;

                RaisePropertyChanged(nameof(ConnectorId));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke means a change with no subscribers does nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
