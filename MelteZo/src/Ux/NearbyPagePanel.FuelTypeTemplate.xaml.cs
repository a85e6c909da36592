/*
 * Builds in code a template for one fuel-type item: a single auto-sized grid cell holding a
 * rounded, tappable frame with a centered bold label. Colors, margin, text and tap command all
 * come from bindings on the item's data.
 */
using MelteZo.Model.Core;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
	/// <summary>
	/// Each call builds a new view tree, so items do not share controls.
	/// </summary>
	private static object LoadFuelTypeTemplate()
	{
		Grid grid = new Grid()
		{
			Padding = new Thickness(0),
			RowSpacing = 0,
			ColumnSpacing = 0,
			VerticalOptions = LayoutOptions.CenterAndExpand,
			RowDefinitions =
			{
				new RowDefinition{ Height = GridLength.Auto }
			},
			ColumnDefinitions =
			{
				new ColumnDefinition{ Width = GridLength.Auto },
			},
			BackgroundColor = (Color)Application.Current.Resources["duckEggBlue"],
		};

		TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
		tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "TappedCommand");
		// The "." path makes the whole bound item the command parameter, so TappedCommand learns
		// which fuel type was tapped.
		tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

		Frame frame = new Frame
		{
			CornerRadius = 6,
			Padding = new Thickness(14, 0),
			HasShadow = false,
			HorizontalOptions = LayoutOptions.Start,
			HeightRequest = 40,
			MinimumHeightRequest = 40,
			GestureRecognizers =
			{
				tapGestureRecognizer
			}
		};
		// Fill and border colors are bound to the item rather than fixed here, so the data
		// controls the look.
		frame.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
		frame.SetBinding(Microsoft.Maui.Controls.Frame.BorderColorProperty, "BorderColor");
		frame.SetBinding(View.MarginProperty, "Margin");
		Grid.SetColumn(frame, 0);

		Label label = new Label // Texto de la etiqueta
		{
			FontFamily = (string)Application.Current.Resources["MontserratBold"],
			FontSize = 14,
			HorizontalTextAlignment = TextAlignment.Center,
			VerticalTextAlignment = TextAlignment.Center,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center
		};
		// The label shows the item's Name in the item's TextColor.
		label.SetBinding(Label.TextProperty, "Name");
		label.SetBinding(Label.TextColorProperty, "TextColor");
		frame.Content = label;

		grid.Children.Add(frame);

		return grid;
	}
}
