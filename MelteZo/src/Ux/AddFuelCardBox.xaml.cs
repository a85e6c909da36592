/*
 * A tappable view that uses the element from Configure as its binding context and, on tap, runs
 * that element's callback if one is set.
 */
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;

public partial class AddFuelCardBox : StackLayout, LocalizableElement
{
	public AddFuelCardBox()
	{
		InitializeComponent();
	}
	public void ApplyLocalization(ICatalog catalog)
	{}

	public void Configure(AddFuelCardBoxElement addFuelCardBoxElement)
	{
		BindingContext = addFuelCardBoxElement;
	}

	public void Initialize()
	{}

	private void HandleAddFuelCardBoxTapped(object sender, EventArgs e)
	{
		// Before Configure, or with another binding context or a null callback, a tap does
		// nothing.
		if (BindingContext is AddFuelCardBoxElement bindingContext)
		{
			bindingContext.ActOnAddfuelCardBoxTapped?.Invoke();
		}
	}
}
