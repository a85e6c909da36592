/*
 * Holds the bindable state of a tappable box: a tap callback, a title and a call-to-action label.
 * Each property raises PropertyChanged only when its value really changes. The setters are
 * private, so Configure sets the callback and ApplyLocalization fills both texts from a catalog,
 * leaving them null until it runs.
 */
using System;
using System.ComponentModel;
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux
{
    public class AddFuelCardBoxElement : LocalizableElement, INotifyPropertyChanged
    {
        private Action? _actOnAddfuelCardBoxTapped;

        private string? _title;
        
        private string? _ctaText;

        public event PropertyChangedEventHandler? PropertyChanged;

        public Action? ActOnAddfuelCardBoxTapped
        {
            get => _actOnAddfuelCardBoxTapped;
            private set
            {
                // The static Equals compares delegates by target and method, so passing a new
                // delegate for the same method and target raises no event.
                if (Equals(_actOnAddfuelCardBoxTapped, value))
                {
                    return;
                }
                _actOnAddfuelCardBoxTapped = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ActOnAddfuelCardBoxTapped)));
            }
        }

        public string? Title
        {
            get => _title;
            private set
            {
                // An ordinal comparison treats two nulls as equal and still reports a change of
                // letter case.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public string? CtaText
        {
            get => _ctaText;
            private set
            {
                if (string.Equals(_ctaText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _ctaText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CtaText)));
            }
        }

        public void Configure(Action? actOnAddfuelCardBoxTapped)
        {
            ActOnAddfuelCardBoxTapped = actOnAddfuelCardBoxTapped;
        }


        public void Initialize()
        {
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            // The lookup string keeps its <br> tag, which passes into Title unchanged.
            Title = catalog.GetString("Aggiungi una nuova<br>Carta carburante");
            CtaText = catalog.GetString("Aggiungi");
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers, the null-conditional call simply does nothing.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
