/*
 * Toggles a single selected energy type, slides the panel to a height set by its visual state,
 * disables the cheap ordering tab while EV charging prices update, and opens an info popup guarded
 * against repeat taps. AdaptMetrics moves the panel by vertical translation within its parent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Ux.Popups;
using Microsoft.Maui.Controls;
using NGettext;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
    private bool UpdateEnergyTypesListSelectedItem(AbstractEnergyType tappedItem)
    {
        // IndexOf returns -1 for a null or unknown item, so selection stays unchanged, but
        // SelectedItem is still resynced below.
        var tappedIndex = OwnContext.EnergyTypes.IndexOf(tappedItem);
        if (tappedIndex != -1)
        {
            var wasSelected = OwnContext.EnergyTypes[tappedIndex].IsSelected;
            foreach (var energyType in OwnContext.EnergyTypes)
            {
                energyType.IsSelected = false;
            }
            // Clearing every flag first keeps at most one item selected; tapping the selected item
            // again leaves none selected.
            OwnContext.EnergyTypes[tappedIndex].IsSelected = !wasSelected;
        }

        EnergyTypesList.SelectedItem =
            OwnContext.EnergyTypes.FirstOrDefault(f => f.IsSelected);

        // True only when the tapped item ended up selected.
        return tappedItem != null && tappedItem.IsSelected;
    }
    
    private void TrackFilterAnalyticsEvent()
    {
    }

    private async Task AdaptMetrics(bool mustAnimate)
    {
        // In the Normal state the list ignores touches.
        ServiceStationList.InputTransparent = VisualState == NearbyPagePanelVisualState.Normal;

        double requestedHeight = VisualState switch
        {
            NearbyPagePanelVisualState.Default or NearbyPagePanelVisualState.Collapsed => GetCollapsedRequestedHeight(),
            NearbyPagePanelVisualState.Normal => GetNormalRequestedHeight(),
            NearbyPagePanelVisualState.Expanded => GetEpxandedRequestedHeight(),
            _ => throw new ArgumentOutOfRangeException()
        };

        if (Parent is VisualElement parentVisualElement)
        {

            // For example, a parent 800 high and a requested 300 gives a translation of 500,
            // leaving the top 300 of the panel visible at the bottom.
            double heightToMove = parentVisualElement.Height - requestedHeight;

            if (mustAnimate)
            {
                await this.TranslateTo(0, heightToMove, 500, Easing.CubicInOut);
            }
            else
            {
                this.TranslationY = heightToMove;
                await Task.Delay(50); //Need a little delay for the gesture manager
            }
        }
    }

    private void CheckIsCheapTabEnabled()
    {
        VeltalixTabElement cheapTab =
            OrderingTabs.FirstOrDefault(x => x.Id == SearchType.Cheap.ToString());

        if (cheapTab != null)
        {
            // In EV mode the tab stays disabled while ChargingPriceUpdater is updating.
            if (IsShowingEv)
            {
                cheapTab.IsDisabled = ChargingPriceUpdater.IsUpdating;
            }
            else
            {
                cheapTab.IsDisabled = false;
            }
        }
    }

    private void OnTooltipTapped(object sender, EventArgs e)
    {
        // The flag blocks stacking popups and is cleared when the popup closes.
        if (isPopupActive)
        {
            return;
        }
        isPopupActive = true;

        InfoPopup infoPopup = new InfoPopup(_catalog);

        if (Application.Current.MainPage is not null)
        {
            Application.Current.MainPage.ShowPopup(infoPopup);
        }
        
        infoPopup.Closed += (s, args) => isPopupActive = false;
    }

}
