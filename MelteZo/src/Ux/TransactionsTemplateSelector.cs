/*
 * Chooses a list template from each item's runtime type: placeholders, fuel card transactions,
 * empty-list markers and pending-authorization cards each map to their own template property.
 * Transactions whose fuel type starts with "EV" get the EV template. Any other item, or an unset
 * template property, yields null.
 */
using MelteZo.Model;

namespace MelteZo.Ux
{
    public class TransactionsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? TransactionItemTemplate { get; set; }
        public DataTemplate? TransactionItemEvTemplate { get; set; }
        public DataTemplate? TransactionPlaceholderTemplate { get; set; }
        public DataTemplate? EmptyTransactionsTemplate { get; set; }
        public DataTemplate? PendingAuthorizationCardTemplate { get; set; }

        protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
        {
            if (item is TransactionPlaceholderElement)
            {
                return TransactionPlaceholderTemplate;
            }

            if (item is DisplayFuelCardTransaction displayTransaction)
            {
                // A case-sensitive prefix check: "EV-AC" takes the EV template, while "ev" or a
                // null fuel type falls back to TransactionItemTemplate.
                if (displayTransaction.FuelType != null && displayTransaction.FuelType.StartsWith("EV"))
                {
                    return TransactionItemEvTemplate;
                }

                return TransactionItemTemplate;
            }

            if (item is EmptyTransactionsElement)
            {
                return EmptyTransactionsTemplate;
            }

            if (item is PendingAuthorizationCardElement)
            {
                return PendingAuthorizationCardTemplate;
            }

            return null;
        }
    }
}
