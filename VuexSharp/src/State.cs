namespace VuexSharp;

/// <summary>
/// Base of a module's state. Each state raises its own property changes.
/// </summary>
public abstract class State
{
}
