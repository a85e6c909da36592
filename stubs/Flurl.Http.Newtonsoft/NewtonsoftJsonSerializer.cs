// Stands in for Flurl.Http.Newtonsoft.NewtonsoftJsonSerializer (package Flurl.Http.Newtonsoft): a
// Flurl.Http JSON serializer that reads and writes with Newtonsoft.Json.
using Flurl.Http.Configuration;
using Newtonsoft.Json;

namespace Flurl.Http.Newtonsoft;

public class NewtonsoftJsonSerializer : ISerializer
{
    private readonly JsonSerializerSettings _settings;

    public NewtonsoftJsonSerializer(JsonSerializerSettings settings = null)
    {
        _settings = settings;
    }

    public string Serialize(object obj) => JsonConvert.SerializeObject(obj, _settings);

    public T Deserialize<T>(string s) => JsonConvert.DeserializeObject<T>(s, _settings);

    public T Deserialize<T>(Stream stream)
    {
        using var reader = new StreamReader(stream);
        using var jsonReader = new JsonTextReader(reader);
        return JsonSerializer.Create(_settings).Deserialize<T>(jsonReader);
    }
}
