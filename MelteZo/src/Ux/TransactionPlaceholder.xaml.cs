/*
 * A stack layout that loads its markup and joins localization, translating no text of its own.
 */
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;
public partial class TransactionPlaceholder : StackLayout, LocalizableElement
{
    public TransactionPlaceholder()
	{
		this.InitializeComponent();
	}

    public void ApplyLocalization(ICatalog catalog)
    {
    }
}
