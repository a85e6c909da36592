/*
 * Combines LazyElement, TransactionElement and LocalizableElement with no state or behaviour of
 * its own.
 */
using MelteZo.Model.Core;

using NGettext;


namespace MelteZo.Ux
{
    public class TransactionPlaceholderElement : LazyElement, TransactionElement, LocalizableElement
    {
        /// <summary>
        /// Empty body ignores the catalog, so even null passes without error.
        /// </summary>
        public void ApplyLocalization(ICatalog catalog)
        {
        }
    }
}
