/*
 * Username and password credentials whose grant_type comes from the constructor, not from input.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoCustomerCredentials
    {
        [JsonConstructor]
        public DtoCustomerCredentials(string username, string password)
        {
            this.username = username;
            this.password = password;
            // This value is constant for every instance the constructor builds.
            this.grant_type = "password";
        }

        public string grant_type { get; }
        public string username { get; }
        public string password { get; }
    }
}
