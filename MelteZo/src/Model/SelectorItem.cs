/*
 * Represents one entry in a selection list, with id, icon, title, text and a selection flag, and
 * raises PropertyChanged when any of them changes. IsSelectable is computed as the negation of
 * IsSelected, so a selected item reports false. The IsSelected setter notifies IsSelectable first
 * and then itself, keeping both in step for bindings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;

namespace MelteZo.Model
{
    public class SelectorItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Not stored; DependsOn links it to IsSelected for the PropertyChanged weaver.
        /// </summary>
        [DependsOn(nameof(IsSelected))]
        public bool IsSelectable => !IsSelected;

        private string id;
        public string Id
        {
            get => this.id;
            set
            {
                // Ordinal comparison: two nulls are equal, and a case-only change still raises the
                // event.
                if (string.Equals(this.id, value, StringComparison.Ordinal)) return;
                this.id = value;
                OnPropertyChanged();
            }
        }

        private string icon;
        public string Icon
        {
            get => this.icon;
            set
            {
                if (string.Equals(this.icon, value, StringComparison.Ordinal)) return;
                this.icon = value;
                OnPropertyChanged();
            }
        }
        
        private string title;
        public string Title
        {
            get => this.title;
            set
            {
                if (string.Equals(this.title, value, StringComparison.Ordinal)) return;
                this.title = value;
                OnPropertyChanged();
            }
        }
        
        private string text;
        public string Text
        {
            get => this.text;
            set
            {
                if (string.Equals(this.text, value, StringComparison.Ordinal)) return;
                this.text = value;
                OnPropertyChanged();
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                // An unchanged value returns early, so neither IsSelectable nor IsSelected is
                // raised.
                if (this.isSelected == value) return;
                this.isSelected = value;
                OnPropertyChanged(nameof(IsSelectable));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The CallerMemberName default supplies the setter's property name; the derived
        /// IsSelectable is passed explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
