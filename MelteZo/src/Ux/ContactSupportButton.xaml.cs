/*
 * A tappable support button whose tap runs an async callback set through Configure, and whose
 * label is translated and upper-cased when localization is applied.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using NGettext;
using MelteZo.Model.Core;
using Cui = CommunityToolkit.Maui;
namespace MelteZo.Ux
{
	public partial class ContactSupportButton : AbsoluteLayout,LocalizableElement
	{
		private Func<Task> actOnSupportContactButtonTapped;

		private Func<Task> ActOnSupportContactButtonTapped
		{
			get
			{
				return actOnSupportContactButtonTapped;
			}
			set
			{
				if (Equals(actOnSupportContactButtonTapped, value))
				{
					return;
				}
				actOnSupportContactButtonTapped = value;
				OnPropertyChanged(nameof(ActOnSupportContactButtonTapped));
			}
		}

		public ContactSupportButton()
		{
			InitializeComponent();
		}

		public void Configure(Func<Task> actOnSupportContactButtonTapped)
		{
			ActOnSupportContactButtonTapped = actOnSupportContactButtonTapped;
		}

		private void SupportContactButtonTapped(object sender, EventArgs e)
		{
			// The returned task is not awaited, so the handler returns before the callback
			// finishes. With no callback set, the tap does nothing.
			ActOnSupportContactButtonTapped?.Invoke();
		}

		public void ApplyLocalization(ICatalog catalog)
		{
			// The text is translated first and then upper-cased. ToUpper with no arguments follows
			// the current culture's casing rules.
			ButtonText.Text = catalog.GetString("Contatta l'assistenza").ToUpper();
		}
	}
}
