namespace VuexSharp;

/// <summary>
/// Makes the mutation the store applies on each commit.
/// </summary>
public interface MutationFactory
{
    object CreateMutation(Type mutationType);
}
