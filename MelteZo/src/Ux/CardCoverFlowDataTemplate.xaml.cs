/*
 * Shows a card that flips between front and back faces and passes taps on to callbacks supplied by
 * its owner. Configure stores the card-icon callback and hands the pin and other-actions callbacks
 * to the back face. FlipCommand, created in the constructor, delegates to the flip container.
 * Localization is passed on to both faces.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using NGettext;
using MelteZo.Model.Core;
namespace MelteZo.Ux
{
	public partial class CardCoverFlowDataTemplate : ContentView,LocalizableElement
	{
		private Action actOnCardIconTapped;
		private Command flipCommand;

		private Action ActOnCardIconTapped
		{
			get
			{
				return actOnCardIconTapped;
			}
			set
			{
				// Assigning the same delegate again raises no change notification.
				if (Equals(actOnCardIconTapped, value))
				{
					return;
				}
				actOnCardIconTapped = value;
				OnPropertyChanged(nameof(ActOnCardIconTapped));
			}
		}

		public Command FlipCommand
		{
			get
			{
				return flipCommand;
			}
			private set
			{
				if (Equals(flipCommand, value))
				{
					return;
				}
				flipCommand = value;
				OnPropertyChanged(nameof(FlipCommand));
			}
		}

		public CardCoverFlowDataTemplate()
		{
			InitializeComponent();
			// Created after InitializeComponent, so the flip container named in the markup already
			// exists when the command first runs.
			FlipCommand = new Command(Flip);
		}

		public void Configure(Action actOnCardIconTapped, Action actOnShowPinTapped, Action actOnOpenOtherActionsTapped)
		{
			ActOnCardIconTapped = actOnCardIconTapped;
			BackView.Configure(actOnShowPinTapped, actOnOpenOtherActionsTapped);
		}

		private void Flip()
		{
			FlipContent.Flip();
		}

		private void HandleCardIconTapped(object sender, EventArgs e)
		{
			// If Configure has not been called, or was given null, the tap does nothing.
			ActOnCardIconTapped?.Invoke();
		}

		public void ApplyLocalization(ICatalog catalog)
		{
			FrontView.ApplyLocalization(catalog);
			BackView.ApplyLocalization(catalog);
		}
	}
}
