/*
 * Mutation that sets the current utilizer on the profile state in place; a null state is skipped
 * and returned.
 */
using MelteZo.Model.Core;
using VuexSharp;

namespace MelteZo.Store
{
    public class SetCurrentUtilizer : Mutation<ProfileState, Utilizer>
    {
        public ProfileState Apply(ProfileState state, Utilizer utilizer)
        {
            if (state != null)
            {
                state.CurrentUtilizer = utilizer;
            }
            return state;
        }
    }
}
