/*
 * Registers the profile slice of the store; CreateState gives it a new, empty ProfileState, and
 * DisposeState does nothing.
 */
using VuexSharp;

namespace MelteZo.Store;

public class ProfileModule : ModuleBase<ProfileState, MelteZoState>
{
    public ProfileModule(MelteZoStore store, MutationFactory mutationFactory, ActionFactory actionFactory)
        : base(store, mutationFactory, actionFactory)
    {
    }

    public override void CreateState()
    {
        // This replaces any earlier state object, so values that earlier mutations set are gone.
        State = new ProfileState();
    }

    public override void DisposeState()
    {
    }
}
