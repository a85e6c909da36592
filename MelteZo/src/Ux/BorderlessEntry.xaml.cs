/*
 * An Entry subclass that carries a bindable cursor colour and lets outside code report focus
 * changes. RaiseFocusChanged passes each change on to OnFocusChanged subscribers, then sets
 * CursorColor to one fixed colour when focused and another when unfocused.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.Platform;
using Android.Graphics.Drawables;
using Microsoft.Maui.Handlers;

namespace MelteZo.Ux
{
    public partial class BorderlessEntry : Entry
    {
        public event EventHandler<FocusEventArgs> OnFocusChanged;
        public static readonly BindableProperty CursorColorProperty =
           BindableProperty.Create("CursorColor", typeof(Color), typeof(BorderlessEntry), Colors.Gray, BindingMode.TwoWay);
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
        public BorderlessEntry()
        {
            InitializeComponent();
        }
        public void RaiseFocusChanged(bool isFocused)
        {
            // Subscribers are notified before CursorColor changes, so a handler that reads
            // CursorColor still sees the previous colour.
            OnFocusChanged?.Invoke(this, new FocusEventArgs(this, isFocused));
            if (isFocused)
            {
                CursorColor = Color.FromArgb("#3fa8f4");
            }
            else
            {
                CursorColor = Color.FromArgb("#B3B3B3");
            }
        }
    }
}
