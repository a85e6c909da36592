/*
 * Heading for recent transactions with no link; localization translates only the title, so
 * LinkTitle stays empty.
 */
using NGettext;
using System.Text;

namespace MelteZo.Ux
{
    public class SectionHeadlineElementTransactions : SectionHeadlineElement
    {
        public SectionHeadlineElementTransactions()
        {
            Title = "*Ultimi movimenti";
            LinkTitle = "";
        }

        public override void ApplyLocalization(ICatalog catalog)
        {
            Title = catalog.GetString("Ultimi movimenti");
        }
    }
}
