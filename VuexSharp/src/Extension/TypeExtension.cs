namespace VuexSharp.Extension;

public static class TypeExtension
{
    /// <summary>
    /// The concrete classes among the candidates that implement the open generic interface (e.g.
    /// typeof(Action&lt;,&gt;)) with any type arguments.
    /// </summary>
    public static IEnumerable<Type> GetAllImplementingTypes(this Type openGeneric, IEnumerable<Type> candidates)
    {
        return candidates.Where(type => type.IsClass && !type.IsAbstract && type.GetImplementedArguments(openGeneric) != null);
    }

    /// <summary>
    /// The type arguments with which the type implements the open generic interface, or null.
    /// </summary>
    internal static Type[]? GetImplementedArguments(this Type type, Type openGeneric)
    {
        return type.GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == openGeneric)
            ?.GetGenericArguments();
    }
}
