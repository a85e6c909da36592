namespace MelteZo.Ux;

using NGettext;
using PanCardView;
using PanCardView.Processors;
using MelteZo.Model;

public partial class CardCoverFlow : CoverFlowView
{
    private CardCoverFlowDataTemplate _cardCoverFlowDataTemplate;

    private CardCoverFlowDataTemplate CardCoverFlowDataTemplate
    {
        get => _cardCoverFlowDataTemplate;

        set
        {
            // Skips the change notification when the same template instance is assigned again.
            if (Equals(_cardCoverFlowDataTemplate, value))
                return;

            _cardCoverFlowDataTemplate = value;

            this.OnPropertyChanged(nameof(CardCoverFlowDataTemplate));
        }
    }

    public CardCoverFlow(IProcessor coverFlowProcessor, ICatalog catalog)
        : base(coverFlowProcessor)
    {
        InitializeComponent();

        // The factory runs once per item view PanCardView creates, and each run replaces
        // CardCoverFlowDataTemplate, so the property always holds the most recently built
        // template; a card's icon flips the template it sits on.
        this.ItemTemplate = new DataTemplate(() =>
        {
            var cardCoverFlowDataTemplate = new CardCoverFlowDataTemplate();
            this.CardCoverFlowDataTemplate = cardCoverFlowDataTemplate;

            // The corner icon flips an active card and opens the action sheet of any other; the
            // back face asks for PIN authorization or opens the action sheet.
            this.CardCoverFlowDataTemplate.Configure(
                () => HandleCardIconTapped(cardCoverFlowDataTemplate),
                HandleShowPinTapped,
                HandleOpenOtherActionsTapped
            );

            this.CardCoverFlowDataTemplate.ApplyLocalization(catalog);

            return this.CardCoverFlowDataTemplate;
        });
    }

    private async void HandleShowPinTapped()
    {
        // Does nothing without a selected card or a CardCarouselElement binding context.
        if (SelectedItem is not DisplayFuelCard card)
            return;

        if (BindingContext is not CardCarouselElement vm)
            return;

        if (vm.ActOnPinRequestAuthorization != null)
            await vm.ActOnPinRequestAuthorization(card);
    }

    private void HandleOpenOtherActionsTapped()
    {
        if (SelectedItem is not DisplayFuelCard card)
            return;

        if (BindingContext is not CardCarouselElement vm)
            return;

        vm.ActOnOpenCardActionSheet?.Invoke(card, card.IsBlocked);
    }

	private void HandleCardIconTapped(CardCoverFlowDataTemplate cardCoverFlowDataTemplate)
    {
        if (SelectedItem is not DisplayFuelCard card)
            return;

        if (BindingContext is not CardCarouselElement vm)
            return;

        // Only active cards flip; any other card opens its action sheet, passing its blocked
        // state.
        if (card.IsActive)
        {
            cardCoverFlowDataTemplate.FlipCommand?.Execute(null);
        }
        else 
        {
            vm.ActOnOpenCardActionSheet?.Invoke(card, card.IsBlocked);
        }
    }
}
