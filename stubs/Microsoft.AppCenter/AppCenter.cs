// Stands in for Microsoft.AppCenter.AppCenter (package Microsoft.AppCenter). Start sends nothing
// anywhere: it records the app secret and the services it started, which the services read to know
// whether they may record.
namespace Microsoft.AppCenter;

public static class AppCenter
{
    private static readonly object Gate = new();
    private static readonly List<Type> Services = new();

    /// <summary>The app secret of the last Start; null until the SDK is started.</summary>
    public static string AppSecret { get; private set; }

    /// <summary>The services started so far, in the order they were started.</summary>
    public static IReadOnlyList<Type> StartedServices
    {
        get
        {
            lock (Gate)
                return Services.ToArray();
        }
    }

    public static void Start(string appSecret, params Type[] services)
    {
        lock (Gate)
        {
            AppSecret = appSecret;
            // A service started twice stays started once.
            Services.AddRange(services.Where(service => !Services.Contains(service)));
        }
    }
}
