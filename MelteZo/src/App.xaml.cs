/*
 * Sets up the application: the constructor sets the light theme and main page, makes Flurl clients
 * use Newtonsoft JSON and starts App Center analytics. On start the store is initialized and
 * loaded before the root component mounts. On start and on each resume, the current push
 * registration goes to the trigger handler.
 */
using MelteZo.Push.Model;
using MelteZo.Push.Service;
using MelteZo.Store;
using MelteZo.Vue;
using Flurl.Http;
using Flurl.Http.Newtonsoft;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using VueSharp;

namespace MelteZo;

public partial class App : Application
{
    private readonly Router _router;
    private readonly MelteZoStore _store;
    private readonly ITriggerHandler _triggerHandler;
    private readonly IStateProvider _stateProvider;

    public App(ComponentFactory componentFactory,
                Router router,
                MelteZoStore store,
                ITriggerHandler triggerHandler,
                IStateProvider stateProvider)
    {
        InitializeComponent();

        Current.UserAppTheme = AppTheme.Light;

        MainPage = new MainPage();

        _router = router;
        _store = store;
        _triggerHandler = triggerHandler;

        FlurlHttp.Clients.UseNewtonsoft();
        AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics));

        _stateProvider = stateProvider;
    }

    protected override async void OnStart()
    {
        _store.InitializeStore();
        // Awaiting the dispatch means the root component mounts only after LoadCurrentUtilizer
        // completes.
        await _store.Dispatch("LoadCurrentUtilizer");
        _router.MountComponent<RootComponent>();

        base.OnStart();

        HandleTrigger();
    }

    protected override void OnResume()
    {
        base.OnResume();

        HandleTrigger();
    }

    private void HandleTrigger()
    {
        // Each call makes a new aggregator that reads the state provider at the current local
        // time.
        var mergedTrigger = new TriggerAggregator(_stateProvider)
            .GetUpdatedPushRegistration(DateTime.Now);

        _triggerHandler.HandleTrigger(new PushRegistration(
            mergedTrigger.Timestamp,
            mergedTrigger.MustPushRegistration));
    }
}
