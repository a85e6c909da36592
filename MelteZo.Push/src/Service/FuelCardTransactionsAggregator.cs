/*
 * Collects fuel card transactions page by page from FuelCardProvider until a target count is
 * reached or a page comes back empty, keeping only one kind of transaction. Each loop pass fetches
 * a page, filters it, appends the matches and moves to the next page. Both methods return the last
 * page number that was fetched with data along with the list. The first method blocks on the
 * provider and filters on IsHybrid with a fixed target of ten. The second awaits and filters on an
 * "EV" prefix of ProductDescription, with the customer, card and count supplied by the caller.
 */
using MelteZo.Model;
using MelteZo.Provider.Core;

namespace MelteZo.Push.Service;

public class FuelCardTransactionsAggregator
{
    private readonly FuelCardProvider _fuelCardProvider;
    private const int numberOfTransactionsToAggregate = 10;

    public FuelCardTransactionsAggregator(FuelCardProvider fuelCardProvider)
    {
        _fuelCardProvider = fuelCardProvider;
    }

    public (int lastPage, IEnumerable<FuelCardTransaction>) AggregateLoadedTransactionsTest(bool isFuel, int startingPage)
    {
        int page = startingPage;
        var listTransactions = new List<FuelCardTransaction>();
        while (listTransactions.Count < numberOfTransactionsToAggregate)
        {
            (var _, var transactions) = _fuelCardProvider.GetFuelCardTransactions(null, null, page, numberOfTransactionsToAggregate).Result;

            // No transactions found
            if (transactions == null || !transactions.Any())
            {
                break;
            }

            var listFuelCardTransactionsAdded = transactions
                .Where(t => t.IsHybrid != isFuel)
                .ToList();

            listTransactions.AddRange(listFuelCardTransactionsAdded);
            page++;
        }

        return (page - 1, listTransactions);
    }

    // Obtain the first numberOfTransactions with isFuel true or false starting from the given page
    public async Task<(int lastPage, IEnumerable<FuelCardTransaction>)> AggregateLoadedTransactions(bool isFuel, int startingPage, string customerId, string fuelCardId, int numberOfTransactions)
    {
        var listTransactions = new List<FuelCardTransaction>();

        int currentPage = startingPage;
        // Whole filtered pages are appended, so the result can hold more than numberOfTransactions
        // items, and a page with no matches just moves on to the next page.
        while (listTransactions.Count < numberOfTransactions)
        {
            (_, var transactions) = await _fuelCardProvider.GetFuelCardTransactions(customerId, fuelCardId, currentPage, numberOfTransactions);

            // No transactions found
            if (transactions == null || !transactions.Any())
            {
                break;
            }

            var listFuelCardTransactionsAdded = transactions.Where(t => isFuel ? !t.ProductDescription.StartsWith("EV") : t.ProductDescription.StartsWith("EV")).ToList();

            listTransactions.AddRange(listFuelCardTransactionsAdded);
            currentPage++;
        }

        // Example: starting at page 3, pages 3 and 4 reach the target, currentPage ends at 5 and 4
        // is returned; if page 3 is empty, 2 is returned.
        return (currentPage - 1, listTransactions);
    }
}
