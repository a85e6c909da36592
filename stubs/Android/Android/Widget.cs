// Stands in for Android.Widget of the Android platform assembly (Mono.Android): the text views
// and buttons of a dialog.
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context? context)
            : base(context)
        {
        }

        public string Text { get; set; } = string.Empty;

        public int CurrentTextColor { get; private set; }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color.ToArgb();
        }
    }

    public class Button : TextView
    {
        public Button(Context? context)
            : base(context)
        {
        }
    }
}
