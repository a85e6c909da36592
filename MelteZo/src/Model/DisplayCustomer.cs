/*
 * Holds a customer's id, email and names for display, and derives a full name and initials from
 * the name parts. Setters are internal, so only this assembly can change the values.
 * OnPropertyChanged raises PropertyChanged for a given member name, or for the calling member's
 * name when none is given.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PropertyChanged;

#pragma warning disable

namespace MelteZo.Model
{
    [AddINotifyPropertyChangedInterface]
    public class DisplayCustomer : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public string Id { get; internal set; }
        
        public string Email { get; internal set; }
        
        public string FirstName { get; internal set; }
        
        public string LastName { get; internal set; }

        /// <summary>
        /// Null parts interpolate as empty text, so FirstName "anna" with no LastName gives "anna "
        /// with a trailing space.
        /// </summary>
        public string FullName
        => $"{this.FirstName} {this.LastName}";

        /// <summary>
        /// Null names add nothing. "anna" and "rossi" give "AR".
        /// </summary>
        public string Initials
        => $"{FirstName?.FirstOrDefault()}{LastName?.FirstOrDefault()}".ToUpper();

    }
    
}
