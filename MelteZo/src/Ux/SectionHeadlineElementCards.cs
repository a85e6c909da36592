/*
 * Heading for the fuel-card section with an add link; the catalog texts replace the constructor
 * defaults.
 */
using NGettext;
using System.Text;

namespace MelteZo.Ux
{
    public class SectionHeadlineElementCards : SectionHeadlineElement
    {
        public SectionHeadlineElementCards()
        {
            // The default title has a leading asterisk that the catalog key lacks.
            Title = "*Carta carburante";
            LinkTitle = "<u>Aggiungi</u>";
        }

        public override void ApplyLocalization(ICatalog catalog)
        {
            Title = catalog.GetString("Carta carburante");
            LinkTitle = catalog.GetString("<u>Aggiungi</u>");
        }
    }
}
