/*
 * Mutation that replaces the card list on the card state. A null state is returned as is, a null
 * payload clears Cards, and any other sequence becomes a new observable collection.
 */
using System.Collections.ObjectModel;
using MelteZo.Model;
using VuexSharp;

namespace MelteZo.Store;

/// <summary>
/// Specified mutation inherited from mutation class.
/// </summary>
public class SetFuelCards : Mutation<CardState, IEnumerable<DisplayFuelCard>?>
{
    /// <inheritdoc />
    public CardState Apply(CardState state, IEnumerable<DisplayFuelCard>? displayFuelCards)
    {
        if (state == null)
        {
            return state;
        }

        if (displayFuelCards == null)
        {
            state.Cards = null;
            return state;
        }

        // The constructor copies the elements, so later changes to the source sequence don't reach
        // the state.
        state.Cards = new ObservableCollection<DisplayFuelCard>(displayFuelCards);

        return state;
    }
}
