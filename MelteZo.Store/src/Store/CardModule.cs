/*
 * Module for card state built from the root store and shared factories; CreateState installs a
 * fresh CardState, and DisposeState releases nothing.
 */
using VuexSharp;

namespace MelteZo.Store;

/// <inheritdoc />
public class CardModule : ModuleBase<CardState, MelteZoState>
{

    public CardModule(MelteZoStore store, MutationFactory mutationFactory, ActionFactory actionFactory)
        : base(store, mutationFactory, actionFactory) {}

    public override void CreateState()
    {
        this.State = new CardState();
    }

    public override void DisposeState()
    {
    }
}
