/*
 * Mutation that puts a direction filter configuration, null included, on the direction state; a
 * null state is returned unchanged.
 */
using MelteZo.Model;
using VuexSharp;

namespace MelteZo.Store;

/// <summary>
/// Specified mutation inherited from mutation class.
/// </summary>
public class SetDirectionConfiguration : Mutation<DirectionState, DirectionFilterConfiguration>
{
    /// <inheritdoc />
    public DirectionState Apply(DirectionState state, DirectionFilterConfiguration directionConfiguration)
    {
        if (state != null) {
            state.DirectionConfiguration = directionConfiguration;
        }
        return state;
    }
}
