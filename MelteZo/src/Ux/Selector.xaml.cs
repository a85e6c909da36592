/*
 * A bottom-sheet picker that adds itself to a host AbsoluteLayout, slides a list of SelectorItem
 * entries up over a dimmed backdrop, and reports the user's choice through callbacks. The caller
 * sets the callbacks with Configure, fills the title, list and optional bottom action with
 * Initialize, then calls Show. Taps on an item, on the bottom action or on the backdrop run the
 * matching handler, which starts Hide and then calls the stored callback. The list and the current
 * selection live in a private Context object that serves as the XAML binding context.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;
using MelteZo.Model;

namespace MelteZo.Ux
{
    public partial class Selector
    {
        private Action<SelectorItem> _actOnItemSelected;

        private Action _actOnBottomCtaTapped;

        private Action _actOnBackdropTapped;

        private AbsoluteLayout _container;

        /// <summary>
        /// Set by Initialize. When false, backdrop taps are ignored entirely and
        /// ActOnBackdropTapped never runs.
        /// </summary>
        private bool _closeWhenTapOnBackdrop;

        /// <summary>
        /// Created once in the constructor. Update changes its Items collection in place rather
        /// than replacing it.
        /// </summary>
        private Context OwnContext { get; }

        private Action<SelectorItem> ActOnItemSelected
        {
            get => _actOnItemSelected;
            set
            {
                if (Equals(_actOnItemSelected, value)) return;
                _actOnItemSelected = value;
                OnPropertyChanged(nameof(ActOnItemSelected));
            }
        }

        private Action ActOnBottomCtaTapped
        {
            get => _actOnBottomCtaTapped;
            set
            {
                if (Equals(_actOnBottomCtaTapped, value)) return;
                _actOnBottomCtaTapped = value;
                OnPropertyChanged(nameof(ActOnBottomCtaTapped));
            }
        }

        private Action ActOnBackdropTapped
        {
            get => _actOnBackdropTapped;
            set
            {
                if (Equals(_actOnBackdropTapped, value)) return;
                _actOnBackdropTapped = value;
                OnPropertyChanged(nameof(ActOnBackdropTapped));
            }
        }

        private AbsoluteLayout Container
        {
            get => _container;
            set
            {
                if (Equals(_container, value)) return;
                _container = value;
                OnPropertyChanged(nameof(Container));
            }
        }
        
        /// <summary>
        /// The item command is created here, so ItemTappedCommand is set before any binding reads
        /// it.
        /// </summary>
        public Selector()
        {
            InitializeComponent();
            OwnContext = new Context()
            {
                ItemTappedCommand = new Command<SelectorItem>(HandleItemTapped)
            };
            BindingContext = OwnContext;
        }
        
        /// <summary>
        /// Any callback may be null. A null item or bottom-action callback makes those taps do
        /// nothing, not even close the sheet.
        /// </summary>
        public void Configure(Action<SelectorItem> actOnItemSelected, Action actOnBottomCtaTapped, Action actOnBackdropTapped)
        {
            ActOnItemSelected = actOnItemSelected;
            ActOnBottomCtaTapped = actOnBottomCtaTapped;
            ActOnBackdropTapped = actOnBackdropTapped;
        }

        /// <summary>
        /// Sets Container, which Show and Hide need, so call this before Show.
        /// </summary>
        public void Initialize(AbsoluteLayout container, string title, IEnumerable<SelectorItem> items,
            bool hasAdditionalAction, string bottomCtaText, string bottomCtaIcon , bool closeWhenTapOnBackdrop)
        {
            Container = container;
            _closeWhenTapOnBackdrop = closeWhenTapOnBackdrop;
            SelectorTitle.Text = title;
            // With the bottom action shown, the list is capped at 300; otherwise -1 leaves its
            // height unset so it sizes to its content.
            SelectorItems.HeightRequest = hasAdditionalAction ? 300 : -1;
            AdditionalAction.IsVisible = hasAdditionalAction;
            AdditionalActionText.Text = bottomCtaText;
            AdditionalActionIcon.IsVisible = !string.IsNullOrEmpty(bottomCtaIcon);
            if (!string.IsNullOrEmpty(bottomCtaIcon))
            {
                AdditionalActionIcon.Source = bottomCtaIcon;
            }

            Update(items);
        }

        /// <summary>
        /// A null sequence leaves the current list and selection untouched. An empty one clears
        /// both. If several items have IsSelected set, the last one becomes SelectedItem.
        /// </summary>
        public void Update(IEnumerable<SelectorItem> items)
        {
            if (items is null) return;
            OwnContext.SelectedItem = null;
            OwnContext.Items.Clear();
            foreach (var item in items)
            {
                OwnContext.Items.Add(item);
                if (item.IsSelected)
                {
                    OwnContext.SelectedItem = item;
                }
            }
        }

        public async Task Show()
        {
            Backdrop.Opacity = 0;
            // Starts the body 100 units below its own height, for example 500 for a 400-high body,
            // so it begins off-screen and slides up to 0.
            SelectorBody.TranslationY = SelectorBody.Height + 100;
            // With no Container the view is not attached, but the animations still run.
            Container?.Children.Add(this);
            Backdrop.FadeTo(0.8, 150);
            await SelectorBody.TranslateTo(0, 0, 150);
        }

        public async Task Hide()
        {
            var endPosition = SelectorBody.Height + 100;
            // Not awaited, so the slide-down runs alongside the 150 ms fade. Removal waits only
            // for the fade.
            SelectorBody.TranslateTo(0, endPosition, 150);
            await Backdrop.FadeTo(0, 150);
            Container?.Children.Remove(this);
        }

        private void HandleItemTapped(SelectorItem itemTapped)
        {
            // Items are compared by Id, so tapping the already selected entry neither closes the
            // sheet nor calls the callback.
            var shouldReturnWithoutAct = OwnContext.SelectedItem is not null && OwnContext.SelectedItem.Id == itemTapped.Id;
            if (ActOnItemSelected is null || shouldReturnWithoutAct) return;
            // Hide is started without awaiting it, so the callback runs while the sheet is still
            // animating out.
            Hide();
            ActOnItemSelected(itemTapped);
        }

        private void HandleBottomCtaTapped(object sender, EventArgs e)
        {
            if (ActOnBottomCtaTapped is null) return;

            Hide();
            ActOnBottomCtaTapped();
        }

        private void HandleBackdropTapped(object sender, EventArgs e)
        {
            if (!_closeWhenTapOnBackdrop) return;
            Hide();
            ActOnBackdropTapped?.Invoke();
        }
        
        private class Context : BindableObject
        {
            private ICommand _itemTappedCommand;
            
            private ObservableCollection<SelectorItem> _items = new();

            private SelectorItem _selectedItem;

            public ICommand ItemTappedCommand
            {
                get => _itemTappedCommand;
                set
                {
                    if (Equals(_itemTappedCommand, value)) return;
                    _itemTappedCommand = value;
                    OnPropertyChanged(nameof(ItemTappedCommand));
                }
            }

            public ObservableCollection<SelectorItem> Items
            {
                get => _items;
                set
                {
                    if (Equals(_items, value)) return;
                    _items = value;
                    OnPropertyChanged(nameof(Items));
                }
            }

            public SelectorItem SelectedItem
            {
                get => _selectedItem;
                set
                {
                    if (Equals(_selectedItem, value)) return;
                    _selectedItem = value;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }
    }
}
