/*
 * Contract to read and replace the whole push-related state object and to report registration
 * status.
 */
using MelteZo.Push.State;

namespace MelteZo.Push.Service;

public interface IStateProvider
{
    PushRelatedState GetState();
    void SetState(PushRelatedState state);
    bool IsRegistered { get; }
}
