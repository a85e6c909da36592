/*
 * Holds the current utilizer and optional customer credentials, and raises PropertyChanged only
 * when a setter receives a value that differs from the stored one.
 */
using System;
using System.ComponentModel;
using MelteZo.Model;
using MelteZo.Model.Core;
using VuexSharp;

namespace MelteZo.Store
{
    public class ProfileState : State, INotifyPropertyChanged
    {
        private Utilizer _currentUtilizer;
        private CustomerCredentials? _currentCustomerCredentials;

        /// <summary>
        /// Keeps the event's delegate field, and with it the subscribers, out of serialized state.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler? PropertyChanged;

        public Utilizer CurrentUtilizer
        {
            get => _currentUtilizer;
            internal set
            {
                if (Equals(_currentUtilizer, value))
                    return;

                _currentUtilizer = value;
                OnPropertyChanged(PropertyChangedArgs.CurrentUtilizer);
            }
        }

        public CustomerCredentials? CurrentCustomerCredentials
        {
            get => _currentCustomerCredentials;
            internal set
            {
                // Two nulls count as equal, so clearing already-empty credentials raises nothing.
                if (Nullable.Equals(_currentCustomerCredentials, value))
                    return;

                _currentCustomerCredentials = value;
                OnPropertyChanged(PropertyChangedArgs.CurrentCustomerCredentials);
            }
        }

        public ProfileState()
        {
            // Goes through the setter, but no handler can be attached yet, so no listener is
            // notified.
            CurrentUtilizer = default(Anonymous);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
