/*
 * Shows a message bar that runs a caller-supplied action when its close control is tapped:
 * Configure stores that action and can grey the background, Initialize sets the message text, and
 * CloseTapped invokes the action.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System.Diagnostics.CodeAnalysis;

namespace MelteZo.Ux
{
    public partial class Snackbar : StackLayout
    {
        private Action ActOnClose
        {
            get => _actOnClose;
            set
            {
                // Skips the assignment and the change notification when the same delegate is set
                // again.
                if (Equals(_actOnClose, value)) return;
                _actOnClose = value;
                OnPropertyChanged();
            }
        }

        private Action _actOnClose;

        public Snackbar()
        {
            InitializeComponent();
        }

        public void Configure(Action actOnClose, bool isInfo = false)
        {
            ActOnClose = actOnClose;
            if (isInfo)
            {
                // A later non-info Configure call does not reset this, so a reused bar stays dark
                // gray.
                BackgroundColor = Colors.DarkGray;
            }
        }
        
        public void Initialize(string text)
        {
            Text.Text = text;
        }

        private void CloseTapped(object sender, EventArgs e)
        {
            // Does nothing if Configure was never called or was given null.
            ActOnClose?.Invoke();
        }
    }
}
