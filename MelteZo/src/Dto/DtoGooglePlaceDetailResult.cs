/*
 * Plain data shapes for place autocomplete and place detail replies. A reply holds a status plus
 * either a list of predictions or one result. Each prediction nests its formatted text, its
 * matched ranges and its terms. Property names keep their lowercase, underscored form so they line
 * up with the reply keys as written.
 */
namespace MelteZo.Dto
{
    public class DtoGooglePlaceDetailResult
    {
        public required List<object> html_attributions { get; set; }
        public required DtoResult result { get; set; }
        public required string status { get; set; }
    }


    public class DtoGooglePlacesResult
    {
        public required List<DtoPrediction> predictions { get; set; }
        public required string status { get; set; }
    }


    /// <summary>
    /// An offset/length pair marks a highlighted span of the prediction text: offset 4 with length
    /// 3 covers characters 4, 5 and 6.
    /// </summary>
    public class DtoMatchedSubstring
    {
        public int length { get; set; }
        public int offset { get; set; }
    }


    /// <summary>
    /// Same shape as DtoMatchedSubstring but a separate type, so a value of one cannot be assigned
    /// to the other without conversion.
    /// </summary>
    public class DtoMainTextMatchedSubstring
    {
        public int length { get; set; }
        public int offset { get; set; }
    }


    public class DtoStructuredFormatting
    {
        public required string         main_text                  { get; set; }
        public required List<DtoMainTextMatchedSubstring> main_text_matched_substrings { get; set; }
        public          string? secondary_text { get; set; }
    }


    public class DtoTerm
    {
        public int offset { get; set; }
        public string? value { get; set; }
    }


    public class DtoPrediction
    {
        public required string description { get; set; }
        /// <summary>
        /// Nullable, so a prediction with no distance carries null here rather than 0.
        /// </summary>
        public          int?            distance_meters      { get; set; }
        public required string id { get; set; }
        public required List<DtoMatchedSubstring> matched_substrings { get; set; }
        public required string       place_id                   { get; set; }
        public required string       reference                  { get; set; }
        public required DtoStructuredFormatting structured_formatting { get; set; }
        public required List<DtoTerm>           terms                 { get; set; }
        public required List<string>            types                 { get; set; }
    }
}
