namespace VuexSharp;

/// <summary>
/// What a running action is given: its commits go to the store it was dispatched on, so it can
/// also change other modules' states.
/// </summary>
public class ActionContext<TState, TRootState> where TState : State where TRootState : RootState
{
    private Store<TRootState> Store { get; }

    internal ActionContext(Store<TRootState> store)
    {
        Store = store;
    }

    public void Commit(string mutationName, object? payload)
    {
        Store.Commit(mutationName, payload);
    }
}
