namespace VuexSharp;

/// <summary>
/// A part of the store that holds one state and runs the mutations and actions that take it.
/// </summary>
public abstract class Module
{
    internal abstract Type StateType { get; }

    public abstract void CreateState();

    public abstract void DisposeState();

    internal abstract void Commit(Type mutationType, object? payload);

    internal abstract Task Dispatch(Type actionType, object? payload);
}
