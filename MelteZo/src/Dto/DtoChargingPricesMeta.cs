/*
 * Meta block of the charging prices response, filled through setters after the empty constructor
 * runs.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoChargingPricesMeta
    {
        [JsonConstructor]
        public DtoChargingPricesMeta()
        {
        }

        public List<object> messages { get; set; }

        public string status { get; set; }
    }
}
