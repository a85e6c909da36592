/*
 * Code-behind event handlers for the direction page. Adding a stage decodes the direction
 * arguments, asks the view model to add a stage, then shows or hides the add controls by the stage
 * count. Range entries above the maximum are cut to their first two characters.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Veltalix.Store.Core.Attribute;
using MelteZo.Model.Actions.RequestLocalAuth;
using MelteZo.Model.Core;
using MelteZo.Model.Direction;
using MelteZo.Model.Favorite;
using MelteZo.Model.Settings;
using Veltalix.Store.Core.Extension;
using MelteZo.Ux.Core;
using MelteZo.Ux.Core.Effect.EventArgs;
using InfiniteScrolling;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Sharpnado.Tasks;

namespace MelteZo.Ux;

public partial class DirectionPage : PushablePage, DirectionVisual, LocalizableElement
{
	public DirectionPage()
	{
		InitializeComponent();
		On<iOS>().SetUseSafeArea(true);
	}
	
	private void HandleCancelCtaTapped(object sender, TappedEventArgs e)
	{
		PushableParent.HandleRequestingBack();
	}
	
	private void HandleAddNewStageTapped(object sender, TappedEventArgs e)
	{
		// Decoding runs before the add request so the command and the later count check both work
		// from the current arguments.
		ViewModel.DecodeDirectionArgs();
		ViewModel.AddNewDirectionStage.RequestExecution();
		SetVisibilityOfAddDirectionCta();
	}

	private void SetVisibilityOfAddDirectionCta()
	{
		// For example, with the count one below the limit the controls stay visible, and at the
		// limit both hide together.
		var visible = ViewModel.DirectionArgs.Stages.Count < Constants.MAX_COORDNIATES_COUNT;
		AddDirectionStageCta.IsVisible = visible;
		Shim.IsVisible = visible;
	}
	
	private void HandleRangeTextChaged(object? sender, TextChangedEventArgs e)
	{
		// Empty or non-numeric text counts as 0.
		var intVal = e.NewTextValue.IsNullOrEmpty() || !int.TryParse(e.NewTextValue, out var parsed) ? 0 : parsed;
		if(intVal > Constants.MAX_RADIUS_KM)
		{
			// Keeps only the first two digits, so 1234 becomes 12.
			AutonomyField.Text = intVal.ToString()[..2];
		}
	}


	private void OnBackgroundTapped(object sender, TappedEventArgs e)
	{
		// Passes the view model's reset callback to the shared background-focus helper.
		this.FocusBackground(ViewModel.ResetArgsCallback);
	}
}
