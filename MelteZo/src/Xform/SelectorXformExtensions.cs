/*
 * Builds selector rows for fuel cards: each card becomes an item with an icon, a masked number, a
 * localised balance text, and a selected flag when its id matches the favourite card id.
 */
using MelteZo.Model;
using NGettext;

namespace MelteZo.Xform;

public static class SelectorXformExtensions
{
    public static SelectorItem ToSelectorItem(this DisplayFuelCard card, string favoriteCardId, ICatalog catalog)
    {
        var result = new SelectorItem
        {
            Id = card.Id,
            Icon = "card_icon",
            Title = card.ReducedCardNumber,
            Text = catalog.GetString("Saldo disponibile {0}€", card.FormattedAvailableAmount),
            IsSelected = !string.IsNullOrEmpty(favoriteCardId) && card.Id == favoriteCardId
        };
        return result;
    }

    public static IEnumerable<SelectorItem> ToSelectorItems(this IEnumerable<DisplayFuelCard> fuelCards,
        string favoriteCardId, ICatalog catalog)
    {
        // A null card sequence yields an empty result. Otherwise the deferred Select converts
        // cards on each enumeration.
        IEnumerable<SelectorItem> items = Array.Empty<SelectorItem>();
        if (fuelCards != null)
        {
            items = fuelCards.Select(f => f.ToSelectorItem(favoriteCardId, catalog));
        }

        return items;
    }
}
