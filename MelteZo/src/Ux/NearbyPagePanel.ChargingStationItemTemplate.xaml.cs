/*
 * Builds in code the list cell that shows one charging station. The cell has a brand and distance
 * header, an address line with availability text and a coloured dot, up to three price columns,
 * and a separator. LoadChargingStationItemTemplate assembles the cell and calls
 * CreateChargingPriceColumn once for each charging tier. Both look up styles, fonts and colours
 * through FindTemplateResource. All shown data comes from string binding paths resolved against
 * the binding context the list assigns, so a misspelled path is not caught at compile time. Taps
 * anywhere on the row go to HandleServiceStationTapped.
 */
#nullable disable

using Timer = System.Timers.Timer;
using PanCardView.EventArgs;
using MelteZo.ViewModel;
using MelteZo.Model.Core;
using MelteZo.Model;
using Flurl;
using MR.Gestures;
using Frame = Microsoft.Maui.Controls.Frame;
using Label = Microsoft.Maui.Controls.Label;
using StackLayout = Microsoft.Maui.Controls.StackLayout;
using Grid = Microsoft.Maui.Controls.Grid;
using BoxView = Microsoft.Maui.Controls.BoxView;
using ViewCell = Microsoft.Maui.Controls.ViewCell;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
	/// <summary>
	/// Every call builds a new element tree with its own tap recognizer and returns it in a new
	/// ViewCell; nothing is cached or shared between cells.
	/// </summary>
	private ViewCell LoadChargingStationItemTemplate()
	{
		var container = new StackLayout
		{
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(30, 0),
			Orientation = StackOrientation.Vertical,
			Spacing = 0
		};
		// The recognizer sits on the outer container rather than on a single label, so a tap on
		// any part of the row reaches HandleServiceStationTapped.
		var tapGesture = new TapGestureRecognizer();
		tapGesture.Tapped += HandleServiceStationTapped;
		container.GestureRecognizers.Add(tapGesture);

		// Brand and distance
		var headerLayout = new StackLayout
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0, 13, 0, 0),
			Orientation = StackOrientation.Horizontal,
			Spacing = 0
		};

		var brandLabel = new Label
		{
			FontSize = 18,
			HorizontalOptions = LayoutOptions.StartAndExpand,
			LineBreakMode = LineBreakMode.TailTruncation,
			Margin = new Thickness(0, 0, 10, 1),
			MaxLines = 1,
			VerticalOptions = LayoutOptions.CenterAndExpand
		};
		// FindTemplateResource throws when a key is missing, so an undefined style stops the cell
		// from being built at all instead of only changing how it looks.
		brandLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("MontTitle2"));
		brandLabel.SetBinding(Label.TextProperty, "Brand");
		headerLayout.Children.Add(brandLabel);

		var distanceLayout = new StackLayout
		{
			HorizontalOptions = LayoutOptions.EndAndExpand,
			Margin = new Thickness(10, 0, 0, 0),
			MinimumWidthRequest = 60,
			Orientation = StackOrientation.Horizontal,
			Spacing = 3,
			VerticalOptions = LayoutOptions.CenterAndExpand
		};

		var distanceLabel = new Label
		{
			FontSize = 18,
			LineBreakMode = LineBreakMode.NoWrap,
			VerticalOptions = LayoutOptions.Center
		};
		// This label sets its font family and colour one by one instead of using a style, so it
		// and the unit label must be kept in step by hand.
		distanceLabel.SetValue(Label.FontFamilyProperty, FindTemplateResource("MontserratSemiBold"));
		distanceLabel.SetBinding(Label.TextProperty, "FormattedDistanceNoUnit");
		distanceLabel.SetValue(Label.TextColorProperty, FindTemplateResource("dodgerBlue"));
		distanceLayout.Children.Add(distanceLabel);

		// The unit is fixed text and is not bound. Only the number comes from
		// FormattedDistanceNoUnit, so that property must not add its own unit.
		var distanceUnitLabel = new Label
		{
			FontSize = 14,
			LineBreakMode = LineBreakMode.NoWrap,
			Text = "Km",
			VerticalOptions = LayoutOptions.Center
		};
		distanceUnitLabel.SetValue(Label.FontFamilyProperty, FindTemplateResource("MontserratSemiBold"));
		distanceUnitLabel.SetValue(Label.TextColorProperty, FindTemplateResource("dodgerBlue"));
		distanceLayout.Children.Add(distanceUnitLabel);

		headerLayout.Children.Add(distanceLayout);
		container.Children.Add(headerLayout);

		// Address and availability
		var addressGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)),
			VerticalOptions = LayoutOptions.Center
		};

		// This label fills the star column 0 and truncates with an ellipsis. The auto column 1
		// holding availability keeps its full width, so a long address gives up space first.
		var addressLabel = new Label
		{
			FontSize = 12,
			HorizontalOptions = LayoutOptions.StartAndExpand,
			LineBreakMode = LineBreakMode.TailTruncation,
			MaxLines = 1,
			VerticalOptions = LayoutOptions.Center
		};
		addressLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("MontText5"));
		addressLabel.SetBinding(Label.TextProperty, "ComposedAddress");
		addressGrid.Children.Add(addressLabel);

		var availabilityGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Auto)),
			VerticalOptions = LayoutOptions.Center
		};
		// Column 1 is auto-sized in addressGrid, so the availability text and dot never shrink.
		Grid.SetColumn(availabilityGrid, 1);

		// InputTransparent keeps the label from taking touches on this part of the row.
		var availabilityLabel = new Label
		{
			FontAttributes = FontAttributes.Bold,
			FontSize = 14,
			HorizontalTextAlignment = TextAlignment.End,
			InputTransparent = true,
			LineBreakMode = LineBreakMode.NoWrap,
			VerticalOptions = LayoutOptions.Center
		};
		availabilityLabel.SetValue(Label.FontFamilyProperty, FindTemplateResource("MontserratBold"));
		availabilityLabel.SetBinding(Label.TextProperty, "AvailabilityDescription");
		availabilityLabel.SetValue(Label.TextColorProperty, FindTemplateResource("warmGrey"));
		availabilityGrid.Children.Add(availabilityLabel);

		// A 12 by 12 box with corner radius 6 draws a circle. Its fill comes from the
		// AvailabilityColor binding, and the background stays transparent.
		var availabilityDot = new BoxView
		{
			BackgroundColor = Colors.Transparent,
			CornerRadius = new CornerRadius(6),
			HeightRequest = 12,
			VerticalOptions = LayoutOptions.Center,
			WidthRequest = 12,
			Margin = new Thickness(5, 0, 0, 0)
		};
		availabilityDot.SetBinding(BoxView.ColorProperty, "AvailabilityColor");
		Grid.SetColumn(availabilityDot, 1);
		availabilityGrid.Children.Add(availabilityDot);

		addressGrid.Children.Add(availabilityGrid);
		container.Children.Add(addressGrid);

		// Charging prices
		var pricesLayout = new StackLayout
		{
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Orientation = StackOrientation.Horizontal,
			Spacing = 23
		};
		// The whole price row is hidden when HasSomeChargingPrice is false. Each column below also
		// hides itself by its own flag, so a row with one price shows only that column.
		pricesLayout.SetBinding(VisualElement.IsVisibleProperty, "HasSomeChargingPrice");

		// The columns are added left to right as standard, fast and ultra-fast, 23 units apart.
		// Each call passes binding paths, not values.
		pricesLayout.Children.Add(CreateChargingPriceColumn(
			"HasListStandardChargingPrice",
			"ListStandardChargingHeading",
			"ListStandardChargingPrice",
			"ListStandardChargingPriceUnit"));
		pricesLayout.Children.Add(CreateChargingPriceColumn(
			"HasListFastChargingPrice",
			"ListFastChargingHeading",
			"ListFastChargingPrice",
			"ListFastChargingPriceUnit"));
		pricesLayout.Children.Add(CreateChargingPriceColumn(
			"HasListUltraFastChargingPrice",
			"ListUltraFastChargingHeading",
			"ListUltraFastChargingPrice",
			"ListUltraFastChargingPriceUnit"));

		container.Children.Add(pricesLayout);

		// Separator
		var separator = new BoxView
		{
			BackgroundColor = Colors.Transparent,
			HeightRequest = 1,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0, 15, 0, 0),
			MinimumHeightRequest = 1,
			VerticalOptions = LayoutOptions.EndAndExpand
		};
		separator.SetValue(BoxView.ColorProperty, FindTemplateResource("whiteThree"));
		container.Children.Add(separator);

		return new ViewCell { View = container };
	}

	/// <summary>
	/// The four arguments are property paths on the item. visibilityPath drives the column's
	/// IsVisible, and the other three fill the heading, price and unit labels.
	/// </summary>
	private StackLayout CreateChargingPriceColumn(string visibilityPath, string headingPath, string pricePath, string unitPath)
	{
		var column = new StackLayout
		{
			Margin = new Thickness(0, 15, 0, 0),
			Orientation = StackOrientation.Vertical,
			Spacing = 0
		};
		column.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

		var headingLabel = new Label
		{
			FontSize = 10,
			LineBreakMode = LineBreakMode.TailTruncation,
			MaxLines = 1
		};
		headingLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("MontText8Bold"));
		headingLabel.SetBinding(Label.TextProperty, headingPath);
		column.Children.Add(headingLabel);

		var priceLayout = new StackLayout
		{
			Orientation = StackOrientation.Horizontal,
			Spacing = 2
		};

		var priceLabel = new Label
		{
			FontSize = 15,
			LineBreakMode = LineBreakMode.NoWrap,
			MaxLines = 1
		};
		priceLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("MontText6Bold"));
		priceLabel.SetBinding(Label.TextProperty, pricePath);
		priceLayout.Children.Add(priceLabel);

		var unitLabel = new Label
		{
			FontSize = 11,
			LineBreakMode = LineBreakMode.NoWrap,
			MaxLines = 1,
			VerticalOptions = LayoutOptions.End
		};
		// End alignment sets the 11-point unit against the bottom of the 15-point price beside it.
		unitLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("MontText8"));
		unitLabel.SetBinding(Label.TextProperty, unitPath);
		priceLayout.Children.Add(unitLabel);

		column.Children.Add(priceLayout);
		return column;
	}

	/// <summary>
	/// Looks first in this panel's own Resources and then in the application's. Parent elements are
	/// not searched. A key defined only at application level, such as one found nowhere on the
	/// panel, is returned by the second check.
	/// </summary>
	private object FindTemplateResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		// Throws instead of returning null, so a missing key shows up while the cell is being
		// built rather than as a silently unstyled element.
		throw new KeyNotFoundException($"StaticResource not found for key {key}");
	}
}
