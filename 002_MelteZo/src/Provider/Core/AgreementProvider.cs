using MelteZo.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MelteZo.Provider.Core;

public interface AgreementProvider
{
    /// <summary>
    /// Each call pairs a CallResult with the data; check it before using the list.
    /// </summary>
    Task<(CallResult, IEnumerable<Agreement>)> GetAgreements();

    Task<(CallResult, IEnumerable<Consent>)> GetConsents(string customerId);
}
