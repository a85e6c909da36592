/*
 * Validity of a price component: minute offsets tied to the session, display text lines, and
 * day-of-week schemas with UTC start and end minutes. Every class here is filled through setters
 * after an empty constructor.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoPriceComponentValidity
    {
        [JsonConstructor]
        public DtoPriceComponentValidity()
        {
        }

        /// <summary>
        /// This name mixes snake_case with inMinutes. The JSON key must have the same spelling,
        /// apart from letter case, or the value stays zero.
        /// </summary>
        public int time_to_skip_after_first_dimension_type_inMinutes { get; set; }

        public int time_after_session_start_in_minutes { get; set; }

        public List<string> display_text { get; set; }

        public List<DaysOfWeekValiditySchema> days_of_week_validity_schema { get; set; }
    }

    /// <summary>
    /// One schedule entry: a flag for each weekday, a UTC minute range and a message.
    /// </summary>
    public class DaysOfWeekValiditySchema
    {
        [JsonConstructor]
        public DaysOfWeekValiditySchema()
        {
        }

        public bool monday { get; set; }

        public bool tuesday { get; set; }

        public bool wednesday { get; set; }

        public bool thursday { get; set; }

        public bool friday { get; set; }

        public bool saturday { get; set; }

        public bool sunday { get; set; }

        public int utc_start_time_in_minutes { get; set; }

        public int utc_end_time_in_minutes { get; set; }

        public string message { get; set; }
    }
}
