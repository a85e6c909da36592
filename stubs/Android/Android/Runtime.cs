// Stands in for Android.Runtime of the Android platform assembly (Mono.Android): the Java name
// attribute and the handle-ownership flag taken by the platform constructors.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Gives a .NET class the Java name under which Android finds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}
