/*
 * Describes a search radius as an integer plus a unit string and derives a compact Id and a spaced
 * Description from them. For example, 5 and "km" give "5km" and "5 km". Both setters raise
 * PropertyChanged for Description and Id before their own name, so anything bound to the derived
 * text refreshes when either part changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;

namespace MelteZo.Model
{
    public class SearchRadius : INotifyPropertyChanged
    {
        private string unitOfMeasure;
        private int value;

        public event PropertyChangedEventHandler PropertyChanged;
        
        public string UnitOfMeasure
        {
            get => unitOfMeasure;
            set
            {
                if (string.Equals(unitOfMeasure, value, StringComparison.Ordinal)) return;
                unitOfMeasure = value;
                // A null unit formats as empty, so Id becomes just the number, for example "5",
                // and Description "5 ".
                OnPropertyChanged(nameof(this.Description));
                OnPropertyChanged(nameof(this.Id));
                OnPropertyChanged();
            }
        }

        public int Value
        {
            get => this.value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                OnPropertyChanged(nameof(this.Description));
                OnPropertyChanged(nameof(this.Id));
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// DependsOn ties Id to both parts for the PropertyChanged weaver, alongside the explicit
        /// notifications in the setters.
        /// </summary>
        [DependsOn(nameof(Value), nameof(UnitOfMeasure))]
        public string Id => $"{Value}{UnitOfMeasure}";

        [DependsOn(nameof(Value), nameof(UnitOfMeasure))]
        public string Description => $"{Value} {UnitOfMeasure}";

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
