/*
 * Holds one connector type for display, with an icon key built from Id and a multiplicity text
 * built from a localized plural pattern. Call ApplyLocalization after Multiplicity is set and
 * before MultiplicityDescription is read, because the pattern is picked by that count.
 */
using PropertyChanged;
using MelteZo.Model.Core;

#pragma warning disable

namespace MelteZo.Model
{
    [AddINotifyPropertyChangedInterface]
    public class DisplayConnectorType : LocalizableElement
    {
        public string Id { get; set; }
        
        public string Name { get; set; }
        
        public string ConnectorId { get; set; }
        
        public int Status { get; set; }
        
        public string MultiplicityDescriptionPattern { get; set; }
        
        public int Multiplicity { get; set; }
        
        public string Icon
        => $"connector_{this.Id}";

        public string MultiplicityDescription
        => string.Format(this.MultiplicityDescriptionPattern, this.Multiplicity);

        public void ApplyLocalization (NGettext.ICatalog catalog)
        {
            // The catalog picks the singular or plural form from Multiplicity. For example, with
            // no translation, 3 selects "{0} Prese", which MultiplicityDescription then formats as
            // "3 Prese".
            MultiplicityDescriptionPattern = catalog.GetPluralString("1 Presa", "{0} Prese", Multiplicity);
        }

    }
    
}
