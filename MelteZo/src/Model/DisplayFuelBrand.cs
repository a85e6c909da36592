/*
 * Holds a fuel brand's identifier and name, with change notification added by PropertyChanged.
 */
using PropertyChanged;

#pragma warning disable

namespace MelteZo.Model
{
    [AddINotifyPropertyChangedInterface]
    public class DisplayFuelBrand
    {
        public string Id { get; set; }
        
        public string Name { get; set; }
    }
    
}
