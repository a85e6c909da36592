/*
 * Mutation that stores the given customer credentials on the profile state, where null clears
 * them, and returns that same object.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using VuexSharp;

namespace MelteZo.Store
{
    public class SetCurrentCustomerCredentials : Mutation<ProfileState, CustomerCredentials?>
    {
        public ProfileState Apply(ProfileState state, CustomerCredentials? customerCredentials)
        {
            // A null state is returned as it is, without throwing.
            if (state != null)
            {
                state.CurrentCustomerCredentials = customerCredentials;
            }
            return state;
        }
    }
}
