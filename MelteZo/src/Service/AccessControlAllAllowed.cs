/*
 * Grants every access check unconditionally: any component may be shown or requested and the user
 * counts as signed in, while both sign-in members throw NotImplementedException.
 */
using System;
using System.Threading.Tasks;
using VueSharp;

namespace MelteZo.Service
{
    public class AccessControlAllAllowed : AccessControl
    {
        public bool IsUserSignedIn => true;

        public bool CanShowComponent(MountableComponent component) =>
            true;

        public Task<bool> ComponentRequested(MountableComponent component) =>
            Task.FromResult(true);

        public Task<bool> ForcePerformSignin() =>
            throw new NotImplementedException();

        public Task ChanceToQuickSignin() =>
            throw new NotImplementedException();
    }
}
