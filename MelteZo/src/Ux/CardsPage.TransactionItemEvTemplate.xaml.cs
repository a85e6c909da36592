/*
 * Gives the cards page a list item template that shows each transaction in a TransactionItemEv.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer {
  /// <summary>
  /// The factory runs for each created cell, so no rows share a view instance.
  /// </summary>
  private readonly DataTemplate TransactionItemEvTemplate = new(() => new ViewCell {
    View = new TransactionItemEv()
  });
}
