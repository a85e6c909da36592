/*
 * Represents a selectable search-radius option styled like the other filter chips: margin follows
 * IsFirst and the three colors follow IsSelected. Each setter notifies the derived properties,
 * which read their colors from application resources when bindings ask.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux
{
	public class AbstractSearchRadius : AbstractFilterType
	{
		private bool _isSelected;
		public override bool IsSelected
		{
			get => _isSelected;
			set
			{
				// Returning early on an equal value avoids change events that would repaint an
				// unchanged chip.
				if (_isSelected == value) return;
				_isSelected = value;
				OnPropertyChanged(nameof(BorderColor));
                OnPropertyChanged(nameof(BackgroundColor));
                OnPropertyChanged(nameof(TextColor));
				OnPropertyChanged(nameof(IsSelected));
			}
		}

        private bool _isFirst;
        public bool IsFirst
        {
            get => _isFirst;
            set
            {
                if (_isFirst == value) return;
                _isFirst = value;
                OnPropertyChanged(nameof(Margin));
                OnPropertyChanged(nameof(IsFirst));
            }
        }

		/// <summary>
		/// Only the first option gets an 18-unit left inset; the rest use 16 above and below with
		/// no side spacing.
		/// </summary>
		public Thickness Margin => !IsFirst ? new Thickness(0, 16) : new Thickness(18, 16, 0, 16);

        public Color BorderColor => IsSelected ? (Color)Application.Current?.Resources["darkBlueGrey"] : (Color)Application.Current?.Resources["whiteThree"];

        public Color BackgroundColor => IsSelected ? (Color)Application.Current?.Resources["darkBlueGrey"] : (Color)Application.Current?.Resources["white"];

        public Color TextColor => IsSelected == true ? (Color)Application.Current?.Resources["white"] : (Color)Application.Current?.Resources["brownishGrey"];
	}
}
