using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

/// <summary>
/// The elements InitializeComponent builds, the hit tests of the list container's tap handler and
/// the row of one additional service.
/// </summary>
public partial class NearbyPagePanel : Frame, LocalizableElement
{
    private StackLayout VisibleContainer;
    private BoxView DragRegion;
    private Label Title;
    private Grid IconsContainer;
    private Border BadgeContainer;
    private Label Badge;
    private VeltalixTabs Tabs;
    private CollectionView EnergyTypesList;
    private MR.Gestures.AbsoluteLayout ServiceStationListContainer;
    private ListView ServiceStationList;
    private StackLayout EmptyResultInfo;
    private Label EmptyResultInfoTitle;
    private Label EmptyResultInfoText;
    private Label EmptyResultInfoClose;

    /// <summary>
    /// y is a touch on the list container plus TranslationY, as the tap handler passes it. Taking
    /// TranslationY off and adding the container's top gives the touch in the panel's own
    /// coordinates, the ones GetHitRegion compares with.
    /// </summary>
    private double ToPanelY(double y) => y - TranslationY + ServiceStationListContainer.Y;

    /// <summary>
    /// True when the touch falls on the station list.
    /// </summary>
    private bool IsServiceStationListRect(double y)
    {
        var panelY = ToPanelY(y);
        return panelY >= ServiceStationListContainer.Y && panelY < ServiceStationListContainer.Y + ServiceStationListContainer.Height;
    }

    /// <summary>
    /// True when the touch falls between the top of the tabs and the top of the list, where the
    /// ordering tabs and the energy-type chips sit.
    /// </summary>
    private bool IsFiltersRect(double y)
    {
        var panelY = ToPanelY(y);
        return panelY >= Tabs.Y && panelY < ServiceStationListContainer.Y;
    }

    /// <summary>
    /// One additional service of a station row: its icon and its name side by side, bound to a
    /// DisplayAdditionalService.
    /// </summary>
    private object LoadAdditionalServiceTemplate()
    {
        var serviceRow = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 4,
            VerticalOptions = LayoutOptions.Center
        };

        var serviceIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 18,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 18
        };
        serviceIcon.SetBinding(Image.SourceProperty, "Icon");
        serviceRow.Children.Add(serviceIcon);

        var serviceNameLabel = new Label
        {
            FontSize = 10,
            LineBreakMode = LineBreakMode.NoWrap,
            MaxLines = 1,
            VerticalOptions = LayoutOptions.Center
        };
        serviceNameLabel.SetValue(VisualElement.StyleProperty, LookupStaticResource("MontText8Bold"));
        serviceNameLabel.SetBinding(Label.TextProperty, "Name");
        serviceRow.Children.Add(serviceNameLabel);

        return serviceRow;
    }
}
