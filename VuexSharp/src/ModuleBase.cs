using System.Reflection;
using VuexSharp.Extension;

namespace VuexSharp;

/// <summary>
/// A module whose state is a TState. Its mutations come from the MutationFactory and its actions
/// from the ActionFactory, one per commit or dispatch.
/// </summary>
public abstract class ModuleBase<TState, TRootState> : Module where TState : State where TRootState : RootState
{
    private static readonly MethodInfo ApplyMethod =
        typeof(ModuleBase<TState, TRootState>).GetMethod(nameof(Apply), BindingFlags.Instance | BindingFlags.NonPublic)!;

    private Store<TRootState> Store { get; }
    private MutationFactory MutationFactory { get; }
    private ActionFactory ActionFactory { get; }

    public TState State { get; protected set; }

    protected ModuleBase(Store<TRootState> store, MutationFactory mutationFactory, ActionFactory actionFactory)
    {
        Store = store;
        MutationFactory = mutationFactory;
        ActionFactory = actionFactory;
    }

    internal override Type StateType => typeof(TState);

    internal override void Commit(Type mutationType, object? payload)
    {
        var payloadType = mutationType.GetImplementedArguments(typeof(Mutation<,>))![1];
        var mutation = MutationFactory.CreateMutation(mutationType);

        ApplyMethod.MakeGenericMethod(payloadType)
            .Invoke(this, BindingFlags.DoNotWrapExceptions, null, [mutation, payload], null);
    }

    internal override Task Dispatch(Type actionType, object? payload)
    {
        var action = (Action<TState, TRootState>)ActionFactory.CreateAction(actionType);

        return action.Execute(new ActionContext<TState, TRootState>(Store), payload!);
    }

    /// <summary>
    /// The payload is cast to TPayload, so a boxed T fills a T? and null gives TPayload's default;
    /// a payload of another type throws InvalidCastException.
    /// </summary>
    private void Apply<TPayload>(Mutation<TState, TPayload> mutation, object? payload)
    {
        State = mutation.Apply(State, payload is null ? default! : (TPayload)payload);
    }
}
