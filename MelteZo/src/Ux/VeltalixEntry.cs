using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Handlers;
using Microsoft.Maui;

namespace MelteZo.Ux
{
    public class VeltalixEntry:Entry
    {
        public static readonly BindableProperty IsBorderlessProperty =
           BindableProperty.Create("IsBorderless", typeof(bool), typeof(VeltalixEntry), true, BindingMode.TwoWay);
        public bool IsBorderless
        {
            get => (bool)GetValue(IsBorderlessProperty);
            set
            {
                // The early return keeps an unchanged value from raising a property-change
                // notification.
                if (IsBorderless == value) return;
                SetValue(IsBorderlessProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty CursorColorProperty =
          BindableProperty.Create("CursorColor", typeof(Color), typeof(VeltalixEntry), Color.FromArgb("#2196F3"), BindingMode.TwoWay);
        public Color CursorColor
        {
            get => (Color)GetValue(CursorColorProperty);
            set
            {
                if (Equals(CursorColor, value)) return;
                SetValue(CursorColorProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty HighlightColorProperty =
        BindableProperty.Create("HighlightColor", typeof(Color), typeof(VeltalixEntry), Color.FromArgb("#2196F3"), BindingMode.TwoWay);
        public Color HighlightColor
        {
            get => (Color)GetValue(HighlightColorProperty);
            set
            {
                if (Equals(HighlightColor, value)) return;
                SetValue(HighlightColorProperty, value);
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// This appends to the shared EntryHandler.Mapper, so it affects every Entry the handler
        /// maps, not only VeltalixEntry. It also never reads IsBorderless. Each call appends another
        /// copy of the mapping, so it should run once at startup, before entries are created.
        /// </summary>
        public static void RemoveBorders()
        {
#if ANDROID
            EntryHandler.Mapper.AppendToMapping("IsBorderless", (handler, view) =>
            {
                // Clearing the drawable removes the Android underline; the transparent colour and
                // tint then keep a theme tint from drawing a line again.
                handler.PlatformView.Background = null;
                handler.PlatformView.SetBackgroundColor(Android.Graphics.Color.Transparent);
                handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
            });
#endif
        }
    }
}
