namespace VuexSharp;

/// <summary>
/// Base of a store's root state, through which the modules' states are read.
/// </summary>
public abstract class RootState
{
}
