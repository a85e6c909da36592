namespace VuexSharp;

/// <summary>
/// A synchronous change to a module's state, committed by its class name. Apply returns the state
/// the module keeps.
/// </summary>
public interface Mutation<TState, TPayload> where TState : State
{
    TState Apply(TState state, TPayload payload);
}
