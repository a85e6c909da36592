/*
 * Drives the cards page's collapsible header, the loading placeholders in its transaction list and
 * the teardown of the card carousel. GetHeaderHeight and the scroll handler both measure header
 * parts as height plus vertical margin. The scroll handler uses those sums as thresholds at which
 * the full-size header parts fade out and their collapsed copies fade in. The placeholder methods
 * share IsDisplayingPlaceholders and one reused list, so DisplayPlaceholders fills the list at
 * most once until KillPlaceholders clears the flag. Switching between electric and fuel shows a
 * skeleton in the header while an awaited callback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls.Internals;
using MelteZo.Ux.Pages.Cards_Components;

namespace MelteZo.Ux;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
    /// <summary>
    /// Destryos the context
    /// </summary>
    public void DestroyCardCarouselContext()
    {
        // On Android the header's height request goes back to its initial value before the header
        // is disposed.
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            ((CardsHeader) ListBody.Header).HeightRequest = InitialHeaderHeightOnAndroid;
        }
        ((CardsHeader) ListBody.Header)?.Dispose();
        CardCarouselElement?.Dispose();
        
        // Clearing the carousel reference and the electric flag, and hiding the buttons container,
        // puts the page in its no-carousel state; the electric button is set to off to match the
        // flag.
        CardCarouselElement = null;
        _isEletric = false;
        CardsHeaderControl.SetElectricButtonState(false);
        CardsHeaderControl.ButtonsContainerControl.IsVisible = false;
    }

    #region heights
    /// <summary>
    /// Returns the header's total height
    /// </summary>
    private double GetHeaderHeight()
    {
        var cardsHeader = (Ux.Pages.Cards_Components.CardsHeader) ListBody.Header;
        var cardsElementsHeight = cardsHeader.OpacizableCardsElementsControl.Height + cardsHeader.OpacizableCardsElementsControl.Margin.VerticalThickness;
        var cardInfoBoxHeight = cardsHeader.CardInfoBoxControl.Height + cardsHeader.CardInfoBoxControl.Margin.VerticalThickness;
        // A hidden headline adds 0. For example, elements 200 tall with 8 above and below, an info
        // box 100 tall with no margin, and a hidden headline give 216 + 100 = 316.
        var transactionsHeadlineHeight = cardsHeader.TransactionsHeadlineControl.IsVisible
            ? cardsHeader.TransactionsHeadlineControl.Height + cardsHeader.TransactionsHeadlineControl.Margin.VerticalThickness
            : 0;
        return cardsElementsHeight + cardInfoBoxHeight + transactionsHeadlineHeight;
    }
    #endregion
    
    /// <summary>
    /// Resets the header's visual elements to their initial state upon refresh
    /// </summary>
    private void ResetHeaderVisualElements()
    {
        var cardsHeader = (Ux.Pages.Cards_Components.CardsHeader) ListBody.Header;
        // Collapsed copies are hidden and transparent while the full-size parts are made opaque,
        // which is the state the scroll handler shows below both thresholds.
        CollapsedHeader.IsVisible = false;
        cardsHeader.CardInfoBoxControl.IsVisible = true;
        cardsHeader.CardInfoBoxControl.Opacity = 1;
        cardsHeader.OpacizableCardsElementsControl.Opacity = 1;
        CollapsedCards.Opacity = 0;
        CollapsedCardInfoContainer.Opacity = 0;
        CollapsedCardInfoContainer.IsVisible = false;
    }

    private void DisplayPlaceholders()
    {
        // While placeholders are showing, further calls do nothing, so the list is not cleared and
        // refilled again.
        if (IsDisplayingPlaceholders)
        {
            return;
        }
        IsDisplayingPlaceholders = true;
        if (SingletonTransactionPlaceholders == null)
        {
            // The placeholders are built once and reused on each later display.
            SingletonTransactionPlaceholders = Enumerable.Range(0, NumberOfPlaceholder).Select(_ => new TransactionPlaceholderElement { IsLoading = true }).ToList();
        }
        // Existing items are removed first, so the list holds exactly NumberOfPlaceholder
        // placeholder items.
        OwnContext.TransactionItems.Clear();
        OwnContext.TransactionItems.AddRange(SingletonTransactionPlaceholders);
    }

    private void StopPlaceholders()
    {
        // Only turns loading off; the placeholders stay in the list and the flag stays set.
        foreach (var item in OwnContext.TransactionItems)
        {
            if (item is TransactionPlaceholderElement placeholder)
            {
                placeholder.IsLoading = false;
            }
        }
    }

    private void KillPlaceholders()
    {
        foreach (var item in OwnContext.TransactionItems)
        {
            if (item is TransactionPlaceholderElement placeholder)
            {
                placeholder.IsLoading = false;
            }
        }
        // Clearing the list and resetting the flag lets a later DisplayPlaceholders fill the list
        // again.
        OwnContext.TransactionItems.Clear();
        IsDisplayingPlaceholders = false;
    }
    
    private async void OnIsEletricChanged(bool isElectric)
    {
        OwnContext.TransactionItems.Clear();
        CardsHeaderControl.BoxViewSkeleton.IsVisible = true;
        CardsHeaderControl.TransactionsHeadlineControl.IsVisible = false;
        CardsHeaderControl.CardInfoBoxControl.IsVisible = false;
        // On iOS a height request of -1 lets the header size itself; re-measuring the list applies
        // the hidden parts and the skeleton.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            ((CardsHeader)ListBody.Header).HeightRequest = -1;
        }
        (ListBody as IView).InvalidateMeasure();
        _isEletric = isElectric;
        
        if (ActOnSwitchFuelEv != null)
        {
            // The callback gets the negated value, true when switching to fuel. The skeleton is
            // hidden only after it completes, and the headline and info box stay hidden here.
            await ActOnSwitchFuelEv.Invoke(!isElectric);
        }
            
        CardsHeaderControl.BoxViewSkeleton.IsVisible = false;
        (ListBody as IView).InvalidateMeasure();
    }

    private bool HandleInfiniteScrollCanLoadMore()
    {
        return InfiniteScrollingCanLoadMore;
    }
    
    private void HandleCardCarouselLayoutChanged(bool contactSupportButtonIsAdded)
    {
    }
    #region Collapsable Header
    private async void HandleListBoxScrolled(object sender, ScrolledEventArgs e)
    {
        if (_enableScrollAnimation)
        {
            var nativeScrolledViewportY = e.ScrollY;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android the scroll offset is shifted by the header height difference so it
                // can be compared with the thresholds below.
                nativeScrolledViewportY -= _deltaHeaderHeightOnAndroid;
            }
            var cardsHeader = (CardsHeader)ListBody.Header;
            if (cardsHeader is not null)
            {
                var scrollPointSafeMargin = 48;
                var safeMarginFromTopSide = 48;
                var cardsElementsHeight = cardsHeader.OpacizableCardsElementsControl.Height 
                                          + cardsHeader.OpacizableCardsElementsControl.Margin.VerticalThickness;
                var cardInfoBoxHeight = cardsHeader.CardInfoBoxControl.Height + cardsHeader.CardInfoBoxControl.Margin.VerticalThickness;
                // For cards elements 300 tall and an info box 120 tall, both with margins, the
                // cards collapse past 252 and the info box past 300 + 120 - 96 = 324.
                var cardInfoScrollPoint = cardsElementsHeight - scrollPointSafeMargin;
                var scrollThresholdForCardInfoComponent = cardsElementsHeight + cardInfoBoxHeight - (safeMarginFromTopSide + scrollPointSafeMargin);

                // Cards
                if (nativeScrolledViewportY > cardInfoScrollPoint)
                {
                    CollapsedHeader.IsVisible = true;
                    // Neither fade is awaited, so the full cards fade out over 50 ms while the
                    // collapsed cards fade in over 100 ms.
                    cardsHeader.OpacizableCardsElementsControl.FadeTo(0, 50);
                    CollapsedCards.FadeTo(1, 100);
                }
                else
                {
                    CollapsedCards.FadeTo(0, 50);
                    // The fade-in is awaited before the collapsed header is hidden, so the
                    // collapsed header stays on screen until the full cards are back.
                    await cardsHeader.OpacizableCardsElementsControl.FadeTo(1, 100);
                    CollapsedHeader.IsVisible = false;
                }
                // Card Information Box
                if (nativeScrolledViewportY > scrollThresholdForCardInfoComponent)
                {
                    // Follows the same pattern as the cards with the second threshold. When
                    // scrolling back up, it runs only after the awaited cards fade has finished.
                    CollapsedCardInfoContainer.IsVisible = true;
                    cardsHeader.CardInfoBoxControl.FadeTo(0, 50);
                    CollapsedCardInfoContainer.FadeTo(1, 100);
                }
                else
                {
                    CollapsedCardInfoContainer.FadeTo(0, 50);
                    await cardsHeader.CardInfoBoxControl.FadeTo(1, 100);
                    CollapsedCardInfoContainer.IsVisible = false;
                }
                
            }
        }
    }
    #endregion
}
