/*
 * Builds the starting direction filters.
 */
using MelteZo.Model;
using System.Threading.Tasks;

namespace MelteZo.Provider.Core;

public interface DirectionProvider
{
	/// <summary>
	/// areEvDirections picks charging filters instead of fuel filters.
	/// </summary>
	Task<DirectionFilterConfiguration> GetInitialFilterConfiguration(bool areEvDirections);
}
