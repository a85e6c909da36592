/*
 * Nested view-model holding one service station's display state; each setter raises
 * PropertyChanged only when the value really changes, and setting IsExpanded also switches the
 * expand/collapse icon file name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Resources;
using MelteZo.Store;

namespace MelteZo.Ux;

public partial class NearbyPageServiceStation
{
	internal class Context : INotifyPropertyChanged
	{
		private DisplayServiceStation serviceStation;
		private bool _isExpanded;
		private string _expandCollapseSource;
		private bool _hasCarWash;
		private bool _hasHvo;

		public DisplayServiceStation ServiceStation
		{
			get => serviceStation;
			set
			{
				// Static Equals tolerates null on either side, so assigning null over null raises
				// no event.
				if (!Equals(serviceStation, value))
				{
					serviceStation = value;
					OnPropertyChanged(nameof(ServiceStation));
				}
			}
		}

		public bool IsExpanded
		{
			get => _isExpanded;
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;
					OnPropertyChanged();
					// Runs after the IsExpanded notification, and the icon setter raises its own
					// second event; for example, true yields collapse_itinerary_header.png.
					ExpandCollapseSource = _isExpanded ? "collapse_itinerary_header.png" : "expand_itinerary_header.png";
				}
			}
		}

		public string ExpandCollapseSource
		{
			get => _expandCollapseSource;
			set
			{
				if (_expandCollapseSource != value)
				{
					_expandCollapseSource = value;
					OnPropertyChanged();
				}
			}
		}

		public bool HasCarWash
		{
			get => _hasCarWash;
			set
			{
				if (_hasCarWash != value)
				{
					_hasCarWash = value;
					OnPropertyChanged();
				}
			}
		}

		public bool HasHvo
		{
			get => _hasHvo;
			set
			{
				if (_hasHvo != value)
				{
					_hasHvo = value;
					OnPropertyChanged();
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName fills in the calling property's name when no argument is given.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// The null-conditional call skips raising when nothing is subscribed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

}
