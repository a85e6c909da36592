// Stands in for Android.Net.Uri of the Android platform assembly (Mono.Android): the data address
// an intent carries, kept as the text it was parsed from.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}
