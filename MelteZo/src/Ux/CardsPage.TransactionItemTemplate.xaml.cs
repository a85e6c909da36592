/*
 * Gives CardsPage one shared template that builds its transaction rows.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
    /// <summary>
    /// The factory runs once per row, so each cell gets its own TransactionItem even though the
    /// template is static.
    /// </summary>
    private static readonly DataTemplate TransactionItemTemplate = new DataTemplate(() => new ViewCell
    {
        View = new TransactionItem()
    });
}
