/*
 * StackLayout-based view built from its XAML markup that takes part in catalog-driven
 * localization.
 */
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;

public partial class TransactionItem : StackLayout, LocalizableElement
{
    public TransactionItem()
    {
        // Creates the elements declared in the paired XAML file.
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {

    }
}
