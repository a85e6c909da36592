/*
 * Holds a selectable filter option whose margin and colors are derived from two flags. Setting
 * either flag raises change events for the values computed from it, so bound views re-read them,
 * and colors are fetched from application resources by key on every read.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux
{
	public class AbstractConnectortype : AbstractFilterType
	{
		private bool _isSelected;
		public override bool IsSelected
		{
			get => _isSelected;
			set
			{
				// Skipping unchanged values keeps bindings from redrawing on repeated assignments.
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
		/// Thickness(0, 16) means no horizontal and 16 vertical spacing; only the first item adds
		/// an 18-unit left inset, giving (18, 16, 0, 16).
		/// </summary>
		public Thickness Margin => !IsFirst ? new Thickness(0, 16) : new Thickness(18, 16, 0, 16);

        public Color BorderColor => IsSelected ? (Color)Application.Current?.Resources["darkBlueGrey"] : (Color)Application.Current?.Resources["whiteThree"];

        public Color BackgroundColor => IsSelected ? (Color)Application.Current?.Resources["darkBlueGrey"] : (Color)Application.Current?.Resources["white"];

        public Color TextColor => IsSelected ? (Color)Application.Current?.Resources["white"] : (Color)Application.Current?.Resources["brownishGrey"];
    }
}
