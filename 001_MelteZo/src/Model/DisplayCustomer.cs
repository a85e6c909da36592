using System;
using System.Linq;
using PropertyChanged;

#pragma warning disable

namespace MelteZo.Model
{
    [AddINotifyPropertyChangedInterface]
    public class DisplayCustomer
    {
        public string Id { get; internal set; }
        
        public string Email { get; internal set; }
        
        public string FirstName { get; internal set; }
        
        public string LastName { get; internal set; }

        public string FullName
        => $"{this.FirstName} {this.LastName}";

        /// <summary>
        /// Null names add nothing. "anna" and "rossi" give "AR".
        /// </summary>
        public string Initials
        => $"{FirstName?.FirstOrDefault()}{LastName?.FirstOrDefault()}".ToUpper();

    }
    
}
