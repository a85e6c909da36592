/*
 * A section headline layout that binds to a headline element and passes localization and a retry
 * action on to its embedded ErrorRetryBox.
 */
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;
public partial class TransactionsHeadline : StackLayout, LocalizableElement
{
    public TransactionsHeadline()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        ErrorRetryBox.ApplyLocalization(catalog);
    }

    /// <summary>
    /// Call after construction: ErrorRetryBox is created by InitializeComponent.
    /// </summary>
    public void Configure(SectionHeadlineElement transactionsHeadlineElement, Func<Task> actOnRetry)
    {
        BindingContext = transactionsHeadlineElement;
        ErrorRetryBox.Configure(actOnRetry);
    }

    public void Initialize()
    {
    }
}
