/*
 * Holds the texts and call-to-action callback for an empty transaction list. They start as
 * asterisk-marked placeholders, and ApplyLocalization later replaces them with catalog strings.
 */
using MelteZo.Model.Core;
using NGettext;
using PropertyChanged;
using System;

namespace MelteZo.Ux;

[AddINotifyPropertyChangedInterface]
public class EmptyTransactionsElement : TransactionElement, LocalizableElement
{
    public string? Title { get; private set; }

    public string? Text { get; private set; }

    public string? CtaText { get; private set; }

    /// <summary>
    /// Null until Configure is called; the default! only silences the nullable warning.
    /// </summary>
    public Action ActOnCtaClicked { get; private set; } = default!;

    public EmptyTransactionsElement()
    {
        Title = "*Nessun movimento";
        Text = "*Non hai ancora utilizzato questa carta per fare rifornimento";
        // The button label is upper-cased both here and after localization, so both paths show the
        // same casing.
        CtaText = "*Fai rifornimento".ToUpper();
    }

    public void Configure(Action actOnCtaClicked) => ActOnCtaClicked = actOnCtaClicked;

    public void ApplyLocalization(ICatalog catalog)
    {
        Title = catalog.GetString("Nessun movimento");
        Text = catalog.GetString("Non hai ancora utilizzato questa carta per fare rifornimento");
        CtaText = catalog.GetString("Fai rifornimento").ToUpper();
    }
}
