/*
 * Picks each list item's template by its runtime type: separators get ItemSeparatorTemplate,
 * displayed agreements get AgreementItemTemplate, and any other item gets null.
 */
using MelteZo.Model;

namespace MelteZo.Ux;

public class AgreementsTemplateSelector : DataTemplateSelector
{
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        return item switch
        {
            AgreementSeparator => ItemSeparatorTemplate,
            DisplayAgreement => AgreementItemTemplate,
            _ => null,
        };
    }

    public DataTemplate AgreementItemTemplate { get; set; }
    public DataTemplate ItemSeparatorTemplate { get; set; }

}
