using VuexSharp.Extension;

namespace VuexSharp;

/// <summary>
/// Holds the root state and the modules, and routes commits and dispatches by the class name of
/// the mutation or action.
/// </summary>
public abstract class Store<TRootState> where TRootState : RootState
{
    private readonly Dictionary<string, (Module Module, Type Type)> _mutations = new();
    private readonly Dictionary<string, (Module Module, Type Type)> _actions = new();

    public TRootState State { get; protected set; }

    public Module[] Modules { get; protected set; }

    public abstract void InitializeStore();

    protected abstract void BindModules();

    /// <summary>
    /// Creates each module's state and takes on, by class name, the mutations and actions of the
    /// module's assembly whose state type is the module's.
    /// </summary>
    protected void BootstrapModules()
    {
        _mutations.Clear();
        _actions.Clear();

        foreach (var module in Modules)
        {
            module.CreateState();

            var types = module.GetType().Assembly.GetExportedTypes();

            foreach (var mutation in typeof(Mutation<,>).GetAllImplementingTypes(types)
                         .Where(type => type.GetImplementedArguments(typeof(Mutation<,>))![0] == module.StateType))
            {
                _mutations[mutation.Name] = (module, mutation);
            }

            foreach (var action in typeof(Action<,>).GetAllImplementingTypes(types)
                         .Where(type => type.GetImplementedArguments(typeof(Action<,>))![0] == module.StateType))
            {
                _actions[action.Name] = (module, action);
            }
        }
    }

    /// <summary>
    /// Applies the named mutation to its module's state before returning. A name that no mutation
    /// has throws ArgumentException.
    /// </summary>
    public void Commit(string mutationName, object? payload)
    {
        if (!_mutations.TryGetValue(mutationName, out var mutation))
        {
            throw new ArgumentException($"No mutation is named {mutationName}.", nameof(mutationName));
        }

        mutation.Module.Commit(mutation.Type, payload);
    }

    public void Commit<TPayload>(string mutationName, TPayload payload)
    {
        Commit(mutationName, (object?)payload);
    }

    /// <summary>
    /// Runs the named action with a context bound to its module. A name that no action has throws
    /// ArgumentException.
    /// </summary>
    public Task Dispatch(string actionName, object? payload = null)
    {
        if (!_actions.TryGetValue(actionName, out var action))
        {
            throw new ArgumentException($"No action is named {actionName}.", nameof(actionName));
        }

        return action.Module.Dispatch(action.Type, payload);
    }

    public Task Dispatch<TPayload>(string actionName, TPayload payload = default!)
    {
        return Dispatch(actionName, (object?)payload);
    }
}
