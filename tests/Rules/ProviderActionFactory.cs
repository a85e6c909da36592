using MelteZo.Provider.Core;
using VuexSharp;

namespace MelteZo.Tests.Rules;

/// <summary>
/// Constructs each action with the given UtilizerProvider when its constructor takes one.
/// </summary>
public class ProviderActionFactory(UtilizerProvider utilizerProvider) : ActionFactory
{
    public object CreateAction(Type actionType) =>
        actionType.GetConstructor([typeof(UtilizerProvider)]) is { } constructor
            ? constructor.Invoke([utilizerProvider])
            : Activator.CreateInstance(actionType)!;
}
