/*
 * Root store for the app. The constructor keeps the mutation and action factories and builds the
 * root state. InitializeStore then creates the profile, card and direction modules and bootstraps
 * them.
 */
using VuexSharp;

namespace MelteZo.Store;

public class MelteZoStore : VuexSharp.Store<MelteZoState>
{
    /// <summary>
    /// The name of the Signout action, for Dispatch.
    /// </summary>
    public const string Signout = MelteZoActions.Signout;

    public ProfileModule ProfileModule { get; private set; }
    public CardModule CardModule { get; private set; }
    public DirectionModule DirectionModule { get; private set; }

    private MutationFactory MutationFactory { get; }
    private ActionFactory ActionFactory { get; }

    public MelteZoStore(MutationFactory mutationFactory, ActionFactory actionFactory)
    {
        this.MutationFactory = mutationFactory;
        this.ActionFactory = actionFactory;

        // The root state gets this store instance and exists before any module is bound.
        this.State = new MelteZoState(this);
    }

    public override void InitializeStore()
    {
        // Binding must come first, so the module properties and the Modules array are filled
        // before bootstrapping runs.
        this.BindModules();
        this.BootstrapModules();
    }

    protected override void BindModules()
    {
        this.ProfileModule = new ProfileModule(this, this.MutationFactory, this.ActionFactory);
        this.CardModule    = new CardModule(this, this.MutationFactory, this.ActionFactory);
        this.DirectionModule = new DirectionModule(this, this.MutationFactory, this.ActionFactory);

        // The array lists the modules as profile, card, direction.
        this.Modules = new Module[]{ProfileModule, CardModule, DirectionModule};
    }
}
