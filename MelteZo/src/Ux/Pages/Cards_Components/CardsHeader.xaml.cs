/*
 * Renders a cards page header that hosts a card carousel, a section headline, a card info box and
 * a transactions headline, and tracks whether the electric or fuel option is selected. The owner
 * page sets up the children through the two Configure overloads and Initialize, and pushes
 * localization through ApplyLocalization. The selection can change in two ways: a tap on either
 * button through OnButtonClicked, or a call to SetElectricButtonState. Both paths restyle the two
 * buttons, update IsEletric and raise IsEletricChanged.
 */
using System;
using System.Threading.Tasks;


using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Maui.Skeleton;
using Maui.Skeleton.Animations;


using VueSharp;
using VuexSharp;

using NGettext;

using MelteZo.Model.Core;



namespace MelteZo.Ux.Pages.Cards_Components
{
    public partial class CardsHeader : StackLayout, LocalizableElement, IDisposable
    {
        /// <summary>
        /// Backing field for IsEletric. It stays false until a button click or
        /// SetElectricButtonState assigns it.
        /// </summary>
        private bool _IsEletric;
        public bool IsEletric
        {
            get => _IsEletric;
            private set
            {
                // The early return raises PropertyChanged only on a real change. IsEletricChanged
                // is different: both callers invoke it on every call, even when the value did not
                // change.
                if (_IsEletric == value) return;

                _IsEletric = value;
                OnPropertyChanged(nameof(IsEletric));
            }
        }

        public event Action<bool> IsEletricChanged;

        public CardsHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes each element and its reload callback on to the matching child control.
        /// </summary>
        public void Configure(
            SectionHeadlineElement sectionHeadlineElement,
            CardInfoElement cardInfoElement,
            SectionHeadlineElement transactionsHeadlineElement,
            Func<Task> actOnReloadCardInfo,
            Func<Task> actOnReloadTransactions)
        {
            SectionHeadline.Configure(sectionHeadlineElement);
            CardInfoBox.Configure(cardInfoElement, actOnReloadCardInfo);
            TransactionsHeadline.Configure(transactionsHeadlineElement, actOnReloadTransactions);
        }

        /// <summary>
        /// Sets up only the carousel, so it can be configured separately from the other children.
        /// </summary>
        public void Configure(
          CardCarouselElement cardCarouselElement,
          Func<Task> actOnReloadCardsCarousel,
          Action<bool> actOnCardCarouselLayoutChanged,
          ICatalog catalog
        )
        {
            CardCarousel.Configure(
                cardCarouselElement,
                actOnReloadCardsCarousel,
                actOnCardCarouselLayoutChanged,
                catalog
            );
        }

        /// <summary>
        /// Initializes the headline, info box and transactions headline. The carousel is not part
        /// of this call.
        /// </summary>
        public void Initialize()
        {
            SectionHeadline.Initialize();

            CardInfoBox.Initialize();

            TransactionsHeadline.Initialize();
        }

        /// <summary>
        /// These properties expose named XAML children so the owning page can show, hide or fill
        /// them directly.
        /// </summary>
        public TransactionsHeadline TransactionsHeadlineControl => TransactionsHeadline;

        public CardInfoBoxEx CardInfoBoxControl => CardInfoBox;

        public StackLayout ButtonsContainerControl => ButtonsContainer;

        public Border BoxViewSkeleton => SkeletonBox;

        public StackLayout OpacizableCardsElementsControl => OpacizableCardsElements;

        public void ApplyLocalization(
            ICatalog catalog
        )
        {
            CardCarousel.ApplyLocalization(
                catalog
            );

            CardInfoBox.ApplyLocalization(catalog);

            TransactionsHeadline.ApplyLocalization(catalog);
        }

        /// <summary>
        /// Disposes only the carousel. The null-conditional skips it if the carousel was never
        /// created.
        /// </summary>
        public void Dispose()
        {
            CardCarousel?.Dispose();
        }

     
       

        private void OnButtonClicked(object sender, EventArgs e)
        {
            // A sender that is not a Button is ignored, so no styling changes and no event is
            // raised.
            if (sender is Button clickedButton)
            {
                // Reset both buttons to the unselected look
                ButtonCarburante.BackgroundColor = Colors.LightGray;
                ButtonCarburante.TextColor = Colors.Black;

                ButtonElettrico.BackgroundColor = Colors.LightGray;
                ButtonElettrico.TextColor = Colors.Black;

                // This is the same highlight literal that SetElectricButtonState uses for the
                // selected button.
                var buttonColor = Color.FromArgb("#FF1D204C"); // Dark blue for highlight

                clickedButton.BackgroundColor = buttonColor;
                clickedButton.TextColor = Colors.White;

                // Any clicked button other than ButtonElettrico, such as ButtonCarburante, sets
                // the fuel state (false).
                if (clickedButton == ButtonElettrico)
                {
                    IsEletric = true;
                }
                else { IsEletric = false; }

                IsEletricChanged?.Invoke(IsEletric);
            }
        }
        /// <summary>
        /// Applies a selection from code instead of from a tap. Unlike OnButtonClicked, it also
        /// hides CardInfoBox for electric and shows it for fuel.
        /// </summary>
        public void SetElectricButtonState(bool isElectric)
        {
            if (isElectric)
            {
                ButtonElettrico.BackgroundColor = Color.FromArgb("#FF1D204C");
                ButtonElettrico.TextColor = Colors.White;

                ButtonCarburante.BackgroundColor = Colors.LightGray;
                ButtonCarburante.TextColor = Colors.Black;
                CardInfoBox.IsVisible = false;
            }
            else
            {
                ButtonCarburante.BackgroundColor = Color.FromArgb("#FF1D204C");
                ButtonCarburante.TextColor = Colors.White;

                ButtonElettrico.BackgroundColor = Colors.LightGray;
                ButtonElettrico.TextColor = Colors.Black;
                CardInfoBox.IsVisible = true;
            }

            // Keep IsEletric in sync and notify subscribers
            IsEletric = isElectric;
            IsEletricChanged?.Invoke(IsEletric);
        }

    }
}
