/*
 * Reads agreements and a customer's consents. Each result is paired with a CallResult.
 */
using MelteZo.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MelteZo.Provider.Core;

public interface AgreementProvider
{
    /// <summary>
    /// The tuple elements have names, so callers can read result.Agreements.
    /// </summary>
    Task<(CallResult CallResult, IEnumerable<Agreement> Agreements)> GetAgreements();

    Task<(CallResult CallResult, IEnumerable<Consent> Consents)> GetConsents(string customerId);
}
