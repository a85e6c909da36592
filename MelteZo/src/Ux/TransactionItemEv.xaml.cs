/*
 * A StackLayout item view built from its XAML markup; applying a localization catalog changes
 * nothing.
 */
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;

public partial class TransactionItemEv : StackLayout, LocalizableElement
{
    public TransactionItemEv()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        return;
    }
}
