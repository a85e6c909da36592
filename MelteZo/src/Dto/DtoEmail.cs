/*
 * Body holding a single username, set once by the JSON constructor.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoEmail
    {
        [JsonConstructor]
        public DtoEmail(string username)
        {
            this.username = username;
        }

        public string username { get; }
    }
}
