/*
 * Picks a template for each agreements-list item by its runtime type: display agreements get the
 * agreement template and separators get the separator template.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using MelteZo.Model;
using MelteZo.Ux;

namespace MelteZo.Ux;

public class AgreementsTemplateSelector : DataTemplateSelector {
   public DataTemplate? AgreementItemTemplate { get; set; }
   public DataTemplate? ItemSeparatorTemplate { get; set; }
   protected override DataTemplate? OnSelectTemplate(
      object item,
      BindableObject container
   ) {
      // Any other item type, including null, yields a null template.
      return item switch {
         DisplayAgreement => this.AgreementItemTemplate,
         SeparatorAgreement => this.ItemSeparatorTemplate,
         _ => null
      };
   }
}
