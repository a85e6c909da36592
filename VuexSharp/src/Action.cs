namespace VuexSharp;

/// <summary>
/// Work that ends in commits, dispatched by its class name. The payload is passed as given, so
/// each action checks it itself.
/// </summary>
public interface Action<TState, TRootState> where TState : State where TRootState : RootState
{
    Task Execute(ActionContext<TState, TRootState> context, object payload);
}
