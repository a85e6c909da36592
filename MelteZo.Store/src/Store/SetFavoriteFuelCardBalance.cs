using MelteZo.Model;
using VuexSharp;

namespace MelteZo.Store;

/// <summary>
/// Specified mutation inherited from mutation class.
/// </summary>
public class SetFavoriteFuelCardBalance : Mutation<CardState, DisplayFuelCardBalance>
{
    /// <inheritdoc />
    public CardState Apply(CardState state, DisplayFuelCardBalance displayFuelCardBalance)
    {
        // A null state is returned unchanged rather than throwing.
        if (state != null)
        {
            // A null balance is stored as given, clearing the favourite balance.
            state.FavoriteCardBalance = displayFuelCardBalance;
        }
        return state;
    }
}
