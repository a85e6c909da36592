namespace VuexSharp;

/// <summary>
/// Creates a new mutation on each commit through its parameterless constructor.
/// </summary>
public class MutationFactoryActivator : MutationFactory
{
    public object CreateMutation(Type mutationType)
    {
        return Activator.CreateInstance(mutationType)!;
    }
}
