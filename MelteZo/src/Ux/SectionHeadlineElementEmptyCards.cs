/*
 * Same heading texts as the cards heading, but it starts with the link turned off.
 */
using NGettext;
using System.Text;

namespace MelteZo.Ux
{
    public class SectionHeadlineElementEmptyCards : SectionHeadlineElement
    {
        public SectionHeadlineElementEmptyCards()
        {
            Title = "*Carta carburante";
            LinkTitle = "<u>Aggiungi</u>";
            // The Initialize and Update calls on the base class overwrite this flag with whatever
            // the caller passes.
            HasLink = false;
        }

        public override void ApplyLocalization(ICatalog catalog)
        {
            Title = catalog.GetString("Carta carburante");
            LinkTitle = catalog.GetString("<u>Aggiungi</u>");
        }
    }
}
