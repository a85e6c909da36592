// Stands in for the UseNewtonsoft extension of package Flurl.Http.Newtonsoft: every Flurl client the
// cache builds from then on serializes JSON with Newtonsoft.Json.
using Flurl.Http.Configuration;
using Newtonsoft.Json;

namespace Flurl.Http.Newtonsoft;

public static class FlurlClientCacheExtensions
{
    public static IFlurlClientCache UseNewtonsoft(this IFlurlClientCache cache, JsonSerializerSettings settings = null) =>
        cache.WithDefaults(builder => builder.Settings.JsonSerializer = new NewtonsoftJsonSerializer(settings));
}
