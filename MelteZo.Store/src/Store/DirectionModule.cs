/*
 * Module for direction state built from the root store and shared factories; CreateState installs
 * a fresh DirectionState, and DisposeState releases nothing.
 */
using VuexSharp;

namespace MelteZo.Store;

/// <inheritdoc />
public class DirectionModule : ModuleBase<DirectionState, MelteZoState>
{

    public DirectionModule(MelteZoStore store, MutationFactory mutationFactory, ActionFactory actionFactory)
        : base(store, mutationFactory, actionFactory) {}

    public override void CreateState()
    {
        this.State = new DirectionState();
    }

    public override void DisposeState()
    {
    }
}
