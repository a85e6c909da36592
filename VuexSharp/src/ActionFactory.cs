namespace VuexSharp;

/// <summary>
/// Gives the action the store runs on each dispatch, with whatever the action's constructor needs.
/// </summary>
public interface ActionFactory
{
    object CreateAction(Type actionType);
}
